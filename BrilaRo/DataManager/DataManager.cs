/*
 * Keeps bend-part display data in memory behind one lock. Icons for machine features, step buttons
 * and status lights are built from embedded resources once, in the constructor. CacheBendPartData
 * stores one part and turns its previews, tool setups and bend steps into image sources. Getters
 * compare the given id with that part's Id and check step indices against the cached lists, so a
 * mismatch or an out-of-range index returns null, zero, an empty list or an empty string rather
 * than throwing. Available parts (collected by name) and one part's correction favorites are
 * cached separately, and ClearCache empties the part data and the available parts.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using System.Linq;
using BrilaRo.Models;

namespace BrilaRo.DataManager
{
	/// <summary>
	/// Holds static icons plus one cached bend part at a time; getters return null or empty results
	/// unless the id matches the cached part.
	/// </summary>
	public class DataManager : IDataManager
	{
		/// <summary>
		/// Fixed icons that LoadResourceImages sets during construction; the rest of the class only
		/// reads them.
		/// </summary>
		ImageSource _stepBackIconEnabled;
		ImageSource _stepIconEnabled;
		ImageSource _stepIconDisabled;
		ImageSource _stepBackIconDisabled;
		ImageSource _greenLight;
		ImageSource _redLight;

		/// <summary>
		/// The single part whose data the part getters serve; its Id is the value every such getter
		/// compares against.
		/// </summary>
		BendPart _cachedBendPart;
		ImageSource _cached2DImage;
		ImageSource _cached3DImage;
		/// <summary>
		/// Paired with _correctionFavoritesBendPartId below, which records the part these favorites
		/// belong to.
		/// </summary>
		List<CorrectionFavorite> _correctionFavoritesCache = new List<CorrectionFavorite>();
		string _correctionFavoritesBendPartId;

		/// <summary>
		/// Both dictionaries get the same eight MachineFeature keys from LoadResourceImages.
		/// </summary>
		readonly Dictionary<MachineFeature, ImageSource> _enabledMachineFeatureIcons = new Dictionary<MachineFeature, ImageSource>();
		readonly Dictionary<MachineFeature, ImageSource> _disabledMachineFeatureIcons = new Dictionary<MachineFeature, ImageSource>();
		/// <summary>
		/// Keyed by AvailableBendPart.Name rather than by a part Id.
		/// </summary>
		readonly Dictionary<string, AvailableBendPart> _availableBendParts = new Dictionary<string, AvailableBendPart>();
		/// <summary>
		/// The setup, upper tool and lower tool lists have one entry per flattened tool setup, and
		/// the bend process list has one per bend step, so a stepId indexes them directly.
		/// </summary>
		readonly List<ImageSource> _cachedSetupImages = new List<ImageSource>();
		readonly List<ImageSource> _cachedUpperToolImages = new List<ImageSource>();
		readonly List<ImageSource> _cachedLowerToolImages = new List<ImageSource>();
		readonly List<ImageSource> _cachedBendProcess = new List<ImageSource>();
		/// <summary>
		/// Guards the part cache, the favorites and the available parts; the icon fields are read
		/// without it because only the constructor writes them.
		/// </summary>
		readonly object _lock = new object();

		public DataManager()
		{
			// Loading here lets the icon getters answer as soon as the object exists.
			LoadResourceImages();
		}

		void LoadResourceImages()
		{
			_enabledMachineFeatureIcons[MachineFeature.FrontLight] = ImageSource.FromResource("BrilaRo.Resources.Images.LightSwitchFront.png");
			_disabledMachineFeatureIcons[MachineFeature.FrontLight] = ImageSource.FromResource("BrilaRo.Resources.Images.LightSwitchFront_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.BackLight] = ImageSource.FromResource("BrilaRo.Resources.Images.LightSwitchBack.png");
			_disabledMachineFeatureIcons[MachineFeature.BackLight] = ImageSource.FromResource("BrilaRo.Resources.Images.LightSwitchBack_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.OilCooling] = ImageSource.FromResource("BrilaRo.Resources.Images.OilCooler.png");
			_disabledMachineFeatureIcons[MachineFeature.OilCooling] = ImageSource.FromResource("BrilaRo.Resources.Images.OilCooler_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.Laser] = ImageSource.FromResource("BrilaRo.Resources.Images.BendLineLaser.png");
			_disabledMachineFeatureIcons[MachineFeature.Laser] = ImageSource.FromResource("BrilaRo.Resources.Images.BendLineLaser_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.EnergySaver] = ImageSource.FromResource("BrilaRo.Resources.Images.EnergySaver.png");
			_disabledMachineFeatureIcons[MachineFeature.EnergySaver] = ImageSource.FromResource("BrilaRo.Resources.Images.EnergySaver_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.MainMotor] = ImageSource.FromResource("BrilaRo.Resources.Images.MainMotor.png");
			_disabledMachineFeatureIcons[MachineFeature.MainMotor] = ImageSource.FromResource("BrilaRo.Resources.Images.MainMotor_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.UpperToolClamp] = ImageSource.FromResource("BrilaRo.Resources.Images.KlemmeOben.png");
			_disabledMachineFeatureIcons[MachineFeature.UpperToolClamp] = ImageSource.FromResource("BrilaRo.Resources.Images.KlemmeOben_disabled.png");
			_enabledMachineFeatureIcons[MachineFeature.LowerToolClamp] = ImageSource.FromResource("BrilaRo.Resources.Images.KlemmeUnten.png");
			_disabledMachineFeatureIcons[MachineFeature.LowerToolClamp] = ImageSource.FromResource("BrilaRo.Resources.Images.KlemmeUnten_disabled.png");

			_stepIconEnabled = ImageSource.FromResource("BrilaRo.Resources.Images.Step.png");
			_stepIconDisabled = ImageSource.FromResource("BrilaRo.Resources.Images.Step_disabled.png");
			_stepBackIconEnabled = ImageSource.FromResource("BrilaRo.Resources.Images.StepBack.png");
			_stepBackIconDisabled = ImageSource.FromResource("BrilaRo.Resources.Images.StepBack_disabled.png");
			_greenLight = ImageSource.FromResource("BrilaRo.Resources.Images.GreenLight.png");
			_redLight = ImageSource.FromResource("BrilaRo.Resources.Images.RedLight.png");
		}

		public ImageSource GetMachineFeatureIcon(MachineFeature feature, bool isEnabled)
		{
			// A feature missing from the dictionary for the requested state falls through to null.
			if (isEnabled && _enabledMachineFeatureIcons.ContainsKey(feature))
			{
				return _enabledMachineFeatureIcons[feature];
			}

			if (!isEnabled && _disabledMachineFeatureIcons.ContainsKey(feature))
			{
				return _disabledMachineFeatureIcons[feature];
			}

			return null;
		}

		public void CacheBendPartData(BendPart bendPart)
		{
			lock (_lock)
			{
				// Once the part is swapped, getters called with the old part's id stop matching
				// and return empty results.
				_cachedBendPart = bendPart;
				// The lambda is run on each image load, so every display gets a fresh stream over
				// the same byte array.
				_cached2DImage = bendPart.Image2D == null ? null : ImageSource.FromStream(() => new MemoryStream(bendPart.Image2D));
				_cached3DImage = bendPart.Image3D == null ? null : ImageSource.FromStream(() => new MemoryStream(bendPart.Image3D));

				// The lists are cleared before refilling so entries from the previous part cannot
				// stay at the end and change the counts.
				_cachedSetupImages.Clear();
				_cachedUpperToolImages.Clear();
				_cachedLowerToolImages.Clear();
				_cachedBendProcess.Clear();

				// The tool station groups are flattened in order, so a stepId used by the setup
				// and tool getters indexes across all stations together.
				var allSetups = _cachedBendPart.ToolSetups.SelectMany(x => x).ToList();
				foreach (var setup in allSetups)
				{
					// A null entry is added for a missing image so list indices stay in line with
					// allSetups.
					_cachedSetupImages.Add(setup.SetupImage == null ? null : ImageSource.FromStream(() => new MemoryStream(setup.SetupImage.RawImage)));
					_cachedUpperToolImages.Add(setup.UpperToolSetup.ToolImage == null ? null : ImageSource.FromStream(() => new MemoryStream(setup.UpperToolSetup.ToolImage.RawImage)));
					_cachedLowerToolImages.Add(setup.LowerToolSetup.ToolImage == null ? null : ImageSource.FromStream(() => new MemoryStream(setup.LowerToolSetup.ToolImage.RawImage)));
				}

				foreach (var step in _cachedBendPart.BendProcess)
				{
					// Unlike the setup images, a missing preview image is not checked here and
					// would throw.
					_cachedBendProcess.Add(ImageSource.FromStream(() => new MemoryStream(step.PreviewImage.RawImage)));
				}
			}
		}

		public void CacheCorrectionFavorites(string bendPartId, List<CorrectionFavorite> corrections)
		{
			lock (_lock)
			{
				// Only one part's favorites are kept, so the previous part's favorites are replaced.
				_correctionFavoritesCache = corrections;
				// Storing the id next to the list lets GetCorrectionFavorites refuse requests for
				// any other part.
				_correctionFavoritesBendPartId = bendPartId;
			}
		}

		public ImageSource GetBendPart2DPreview(string bendPartId)
		{
			// Checked outside the lock; the comparison below reads the part null-safely in case
			// ClearCache ran in between.
			if (string.IsNullOrEmpty(bendPartId) || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId)
				{
					return _cached2DImage;
				}
			}

			return null;
		}

		public ImageSource GetBendPart3DPreview(string bendPartId)
		{
			if (string.IsNullOrEmpty(bendPartId) || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId)
				{
					return _cached3DImage;
				}
			}

			return null;
		}

		public ImageSource GetBendProcessImage(string bendPartId, int stepId)
		{
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				// Count > stepId is the bounds check: with three cached steps, stepId 2 returns
				// the last image and stepId 3 returns null.
				if (_cachedBendPart?.Id == bendPartId && _cachedBendProcess.Count > stepId)
				{
					return _cachedBendProcess[stepId];
				}
			}

			return null;
		}

		public List<List<ToolStationSetup>> GetToolList(string bendPartId)
		{
			var result = new List<List<ToolStationSetup>>();

			if (string.IsNullOrEmpty(bendPartId) || _cachedBendPart == null)
			{
				return result;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId)
				{
					// Returns the cached part's own ToolSetups list instance, still grouped by
					// station.
					return _cachedBendPart.ToolSetups;
				}
			}

			return result;
		}

		public void CacheAvailableBendParts(IEnumerable<AvailableBendPart> bendParts)
		{
			lock (_lock)
			{
				// Entries are added to what is already cached, so repeated calls build up the
				// collection until ClearCache empties it.
				foreach (var element in bendParts)
				{
					// On a duplicate name the first entry is kept, so refreshed data for the same
					// name is ignored until ClearCache.
					if (!_availableBendParts.ContainsKey(element.Name))
					{
						_availableBendParts[element.Name] = element;
					}
				}
			}
		}

		public List<AvailableBendPart> GetAvailableBendParts()
		{
			lock (_lock)
			{
				// ToList builds a new list, so callers can go through it after the lock is
				// released while other calls add parts.
				return _availableBendParts.Values.ToList();
			}
		}

		public ImageSource GetPreviewOfAvailableBendPart(string bendPartId)
		{
			if (string.IsNullOrEmpty(bendPartId))
			{
				return null;
			}

			lock (_lock)
			{
				// Here the id is looked up as a part name, since that dictionary is keyed by Name.
				if (_availableBendParts.ContainsKey(bendPartId))
				{
					// The byte array is read inside the lock, and the lambda captures it, so each
					// image load opens a new stream over that same array.
					var imgData = _availableBendParts[bendPartId].Image;
					return ImageSource.FromStream(() => new MemoryStream(imgData));
				}
			}

			return null;
		}

		public ImageSource GetOverallSetupImage(string bendPartId, int stepId)
		{
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId && _cachedSetupImages.Count > stepId)
				{
					// stepId counts across all stations in flattened order, the same order used
					// when the images were cached.
					return _cachedSetupImages[stepId];
				}
			}

			return null;
		}

		public ImageSource GetLowerToolSetupImage(string bendPartId, int stepId)
		{
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId && _cachedLowerToolImages.Count > stepId)
				{
					return _cachedLowerToolImages[stepId];
				}
			}

			return null;
		}

		public ImageSource GetUpperToolSetupImage(string bendPartId, int stepId)
		{
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId && _cachedUpperToolImages.Count > stepId)
				{
					return _cachedUpperToolImages[stepId];
				}
			}

			return null;
		}

		public int GetToolSetupCount(string bendPartId)
		{
			if (string.IsNullOrEmpty(bendPartId) || _cachedBendPart == null)
			{
				return 0;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId)
				{
					// Because CacheBendPartData adds one entry per setup, null images included,
					// this equals the number of flattened setups.
					return _cachedSetupImages.Count;
				}
			}

			return 0;
		}

		public int GetBendProcessCount(string bendPartId)
		{
			if (string.IsNullOrEmpty(bendPartId) || _cachedBendPart == null)
			{
				return 0;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId)
				{
					return _cachedBendProcess.Count;
				}
			}

			return 0;
		}

		public List<CorrectionFavorite> GetCorrectionFavorites(string bendPartId, int stepId)
		{
			var result = new List<CorrectionFavorite>();

			// This compares against the favorites' own part id, not _cachedBendPart, so favorites
			// can be returned even when no part data is cached.
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _correctionFavoritesCache == null || _correctionFavoritesBendPartId != bendPartId)
			{
				return result;
			}

			lock (_lock)
			{
				// Builds a new list of favorites for this step on each call; a step with no
				// favorites gives an empty list.
				return _correctionFavoritesCache.Where(x => x.BendProcessStep == stepId).ToList();
			}
		}

		public string GetBendPartComment(string bendPartId)
		{
			if (string.IsNullOrEmpty(bendPartId) || _cachedBendPart == null)
			{
				return string.Empty;
			}

			lock (_lock)
			{
				if (_cachedBendPart?.Id == bendPartId)
				{
					// Comment is returned as stored, while an id mismatch gives an empty string
					// rather than null.
					return _cachedBendPart.Comment;
				}
			}

			return string.Empty;
		}

		public ImageSource GetImage(ImageResourceType type, bool enabled)
		{
			// The light icons ignore enabled, and any other ImageResourceType value falls through
			// to null.
			switch (type)
			{
				case ImageResourceType.GreenLight:
					return _greenLight;

				case ImageResourceType.RedLight:
					return _redLight;

				case ImageResourceType.StepForward:
					return enabled ? _stepIconEnabled : _stepIconDisabled;

				case ImageResourceType.StepBackward:
					return enabled ? _stepBackIconEnabled : _stepBackIconDisabled;
			}

			return null;
		}

		public ToolPosition GetUpperToolPosition(string bendPartId, int stepId)
		{
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				// Flattens the setups again on each call in the same order as CacheBendPartData.
				// For stations [[A,B],[C,D,E]], stepId 3 selects D.
				var allSetups = _cachedBendPart?.ToolSetups.SelectMany(x => x).ToList();
				if (_cachedBendPart?.Id == bendPartId && allSetups.Count > stepId)
				{
					return allSetups[stepId].UpperToolSetup.ToolPosition;
				}
			}

			return null;
		}

		public ToolPosition GetLowerToolPosition(string bendPartId, int stepId)
		{
			if (string.IsNullOrEmpty(bendPartId) || stepId < 0 || _cachedBendPart == null)
			{
				return null;
			}

			lock (_lock)
			{
				// Same flattening and bounds check as GetUpperToolPosition, but reads the lower
				// tool's position.
				var allSetups = _cachedBendPart?.ToolSetups.SelectMany(x => x).ToList();
				if (_cachedBendPart?.Id == bendPartId && allSetups.Count > stepId)
				{
					return allSetups[stepId].LowerToolSetup.ToolPosition;
				}
			}

			return null;
		}

		public void ClearCache()
		{
			lock (_lock)
			{
				// With the part set to null, every part getter returns at its first check, before
				// taking the lock.
				_cachedBendPart = null;
				_cached2DImage = null;
				_cached3DImage = null;
				_cachedSetupImages.Clear();
				_cachedUpperToolImages.Clear();
				_cachedLowerToolImages.Clear();
				_cachedBendProcess.Clear();
				// Also clears the available-parts list and the correction favorites.
				_availableBendParts.Clear();
				_correctionFavoritesBendPartId = null;
			}
		}
	}
}
