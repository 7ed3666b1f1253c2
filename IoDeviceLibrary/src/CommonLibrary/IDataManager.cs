/*
 * Data store contract: load, save, reset, upgrade, and import or export by path, with change
 * notification and disposal.
 */
using System;
using System.ComponentModel;

namespace CommonLibrary
{
    public interface IDataManager : INotifyPropertyChanged, IDisposable
    {
        void Load();
        void Save();
        void Reset();
        void Upgrade();
        void Import(string path);
        void Export(string path);
    }
}
