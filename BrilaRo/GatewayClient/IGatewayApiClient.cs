/*
 * Declares the client for the gateway's web API. Configure supplies the gateway address, the
 * pairing key and a callback for a revoked key. The other calls query or change machine state,
 * features, bend parts, production steps, comments and corrections. Most of them are synchronous
 * and report success as bool. Listing parts and checking reachability return tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telnevel.Bending.Shared.Notifications;
using BrilaRo.Models;

namespace BrilaRo.GatewayClient
{
    public interface IGatewayApiClient
    {
        void Configure(Uri gatewayUrl, string pairingKey, Action handlePairingKeyRevocation);
        bool ToggleMachineFeature(MachineFeature feature, bool newState);
        MachineStateDetails GetMachineStateDetails();
        bool RequestStateChange(MachineState state);
        MachineState GetMachineView();
        bool LoadBendPart(string bendpartId, bool savePendingChanges);
        BendPart GetCurrentBendPart();
        /// <summary>
        /// Fetches available parts one page at a time, given a page number and a page size.
        /// </summary>
        Task<IEnumerable<AvailableBendPart>> GetAvailableBendParts(int page, int pageSize);
        IEnumerable<CorrectionFavorite> GetCorrectionFavorites();
        bool ApplyCorrection(Correction correction);
        bool GotoProductionStep(int stepId);
        int GetCurrentProductionStep();
        bool SetBendPartComment(string text);
        string GetCurrentLanguage();
        bool HasBendPartPendingChanges();
        BrilaRo.Models.NotificationMode GetNotificationMode();
        List<MessageTypes> GetNotifications();
        Task<bool> IsGatewayReachable();
    }
}
