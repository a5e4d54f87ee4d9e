/*
 * Declares the app-side view of the paired machine. Read-only properties expose the app state, the
 * current bend part, feature states, the production step, producibility and whether a part is
 * loading. Commands connect to a web API endpoint and a notification endpoint with a pairing key,
 * change state, toggle features, load parts, apply corrections and set comments. Several of these
 * commands return void or a bare Task.
 */
using System;
using System.Threading.Tasks;
using BrilaRo.Models;

namespace BrilaRo.MachineProxy
{
    public interface IMachineProxy
    {
        AppState CurrentAppState { get; }
        String CurrentBendPart { get; }
        MachineStateDetails CurrentFeatureStates { get; }

        bool IsConnected { get; }

        int CurrentBendProcessStep { get; }
        bool IsBendPartProducible { get; }
        bool IsLoadingBendPart { get; }
        /// <summary>
        /// Takes an AppState, which is a flag set.
        /// </summary>
        bool CanChangeToState(AppState state);
        void RequestStateChange(AppState state);
        void ToggleMachineFeature(MachineFeature feature, bool turnOn);
        Task ConnectToMachine(Uri webApiEndpoint, Uri notificationEndpoint, string pairingKey);
        Task DisconnectFromMachine();
        bool LoadBendPart(string bendpartId, bool savePendingChanges);
        bool CanLoadBendPart(string bendpartId);
        bool ApplyCorrection(Correction correction);
        void GotoProductionStep(int stepId);
        /// <summary>
        /// Returns nothing, so any loaded list is not handed back by this call.
        /// </summary>
        void LoadAvailableBendParts(int pageNumber, int pageSize);
        void SetBendPartComment(string text);
        bool HasBendPartPendingChanges();
        void ResetRequestedBendPart();
    }
}
