/*
 * Describes a controller that runs a tour over an ITourTable for an ICommunicationsDevice.
 * MaximumCycleCount, CurrentCycleNumber and TableIndex expose its limits and progress, and
 * TourPointChanged reports changes. Row methods and Clear edit the table, while LoadTour and
 * SaveTour persist it.
 */
using CommonLibrary.Devices;
using System;

namespace CommonLibrary.Tour
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface ITourController : IDisposable
    {
        event EventHandler<TourPointChangeEventArgs> TourPointChanged;
        ICommunicationsDevice Device { get; set; }
        int MaximumCycleCount { get; set; }
        int CurrentCycleNumber { get; }
        int TableIndex { get; }
        bool IsRunning { get; }
        int Count { get; }
        ITourTable TourTable { get; }
        void AddNewTourTableRow();
        void Clear();
        void RemoveTourTableRow(int index);
        void StartTour();
        void DoTourPoint(int index);
        void StopTour();
        void AssertTour();
        void LoadTour();
        void SaveTour();
    }
}
