using System;
using System.Runtime.InteropServices;

namespace CommonLibrary
{
    /// <summary>
    /// Base of a part's settings singleton (its DataManager): Instance creates the one
    /// TDataManager through its own (non-public) parameterless constructor and loads its store
    /// on first use. Each TDataManager keeps its own instance.
    /// </summary>
    /// <typeparam name="TDataManager">The part's DataManager deriving from this class.</typeparam>
    [ComVisible(false)]
    public abstract class DataManagerSingleton<TDataManager> : DataManagerBase
        where TDataManager : DataManagerSingleton<TDataManager>
    {
        #region Private data
        private static TDataManager instance = null;
        private static readonly object instanceLock = new object();
        #endregion

        #region Construction
        /// <param name="storeName">Name of the store, the file name of the settings.</param>
        protected DataManagerSingleton(string storeName)
            : base(storeName)
        {
        }
        #endregion

        #region Public properties
        public static TDataManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = (TDataManager)Activator.CreateInstance(typeof(TDataManager), true);
                        instance.Load();
                    }
                    return instance;
                }
            }
        }
        #endregion
    }
}
