/*
 * Declares a per-bend-part cache of data and images. It is keyed by bend-part id, and most lookups
 * also take a step id for process images, tool setups, tool positions and correction favorites.
 * Callers fill it with whole bend parts, favorite lists and the available-parts list through the
 * Cache methods. They read it back through the Get methods, which return ready-to-show ImageSource
 * values, lists or counts.
 */
using System.Collections.Generic;
using BrilaRo.Models;
using BrilaRo.MachineProxy;
using Xamarin.Forms;

namespace BrilaRo.DataManager
{
    public interface IDataManager
    {
        ImageSource GetMachineFeatureIcon(BrilaRo.Models.MachineFeature feature, bool isEnabled);
        void CacheBendPartData(BendPart bendPart);
        void CacheCorrectionFavorites(string bendPartId, List<CorrectionFavorite> corrections);
        ImageSource GetBendPart2DPreview(string bendPartId);
        ImageSource GetBendPart3DPreview(string bendPartId);
        ImageSource GetBendProcessImage(string bendPartId, int stepId);
        /// <summary>
        /// The result is a list of lists of station setups, with one inner list per entry of the
        /// outer list.
        /// </summary>
        List<List<ToolStationSetup>> GetToolList(string bendPartId);
        void CacheAvailableBendParts(IEnumerable<AvailableBendPart> bendParts);
        List<AvailableBendPart> GetAvailableBendParts();
        ImageSource GetPreviewOfAvailableBendPart(string bendPartId);
        ImageSource GetOverallSetupImage(string bendPartId, int stepId);
        ImageSource GetLowerToolSetupImage(string bendPartId, int stepId);
        ImageSource GetUpperToolSetupImage(string bendPartId, int stepId);
        int GetToolSetupCount(string bendPartId);
        int GetBendProcessCount(string bendPartId);
        List<CorrectionFavorite> GetCorrectionFavorites(string bendPartId, int stepId);
        string GetBendPartComment(string bendPartId);
        /// <summary>
        /// Gives a generic image chosen by kind and an enabled flag, not tied to any bend part.
        /// </summary>
        ImageSource GetImage(ImageResourceType type, bool enabled);
        ToolPosition GetUpperToolPosition(string bendPartId, int stepId);
        ToolPosition GetLowerToolPosition(string bendPartId, int stepId);
        void ClearCache();
    }

    /// <summary>
    /// Image kinds for GetImage. Unknown is the first member, so it has the value 0 and is what an
    /// unset field holds.
    /// </summary>
    public enum ImageResourceType
    {
        Unknown,
        GreenLight,
        RedLight,
        StepForward,
        StepBackward
    }
}
