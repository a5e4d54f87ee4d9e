/*
 * Wraps the gateway's REST API under api/v1 for the app. Each request method builds a URL from the
 * base set in Configure, sends it through the IHttpRequestExecutor resolved from
 * DependencyService, and maps the JSON DTOs to app models or back. Configure must run first: it
 * sets both URL fields and hands the per-instance client id, pairing key and revocation callback
 * to the executor. The HTTP request methods catch every exception and return a fallback value such
 * as false, null, an empty list, -1, MachineState.Unknown or an empty string. The private mappers
 * throw on enum values they do not know, and the callers' catch blocks turn those throws into the
 * same fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrilaRo.GatewayClient.HttpRequestExecutor;
using BrilaRo.Models;
using Telnevel.Bending.Shared.DTOs;
using Telnevel.Bending.Shared.Notifications;
using Plugin.Connectivity;
using Newtonsoft.Json;
using Xamarin.Forms;
using AvailableBendPart = BrilaRo.Models.AvailableBendPart;
using BendPart = BrilaRo.Models.BendPart;
using Correction = BrilaRo.Models.Correction;
using CorrectionFavorite = BrilaRo.Models.CorrectionFavorite;
using CorrectionType = Telnevel.Bending.Shared.DTOs.CorrectionType;
using CorrectionValue = BrilaRo.Models.CorrectionValue;
using MachineState = BrilaRo.Models.MachineState;

namespace BrilaRo.GatewayClient
{
    public class GatewayApiClientV1 : IGatewayApiClient
    {
        private string _apiUrl;
        private Uri _gatewayUrl;
        private readonly IHttpRequestExecutor _httpRequestExecutor;
        /// <summary>
        /// Created once per instance and handed to the executor in Configure, so each
        /// GatewayApiClientV1 identifies itself with its own fresh id.
        /// </summary>
        private readonly string _clientId = Guid.NewGuid().ToString();

        public GatewayApiClientV1()
        {
            // The executor is whichever platform implementation is registered with Xamarin.Forms'
            // DependencyService; it stays unconfigured until Configure runs.
            _httpRequestExecutor = DependencyService.Get<IHttpRequestExecutor>();
        }

        /// <summary>
        /// Can be called again to point at another gateway; both URL fields and the executor
        /// settings are overwritten. gatewayUrl must not be null, because OriginalString is read
        /// from it.
        /// </summary>
        public void Configure(Uri gatewayUrl, string pairingKey, Action handlePairingKeyRevocation)
        {
            // OriginalString keeps the URL as given; a trailing slash is trimmed, since the paths
            // built below start with one.
            _apiUrl = gatewayUrl.OriginalString.TrimEnd('/');
            // The Uri is kept whole because IsGatewayReachable reads its Host and Port, not the
            // string form.
            _gatewayUrl = gatewayUrl;

            _httpRequestExecutor.Configure(_clientId, pairingKey, handlePairingKeyRevocation);
        }

        /// <summary>
        /// For example, (MainMotor, true) posts an empty body to
        /// "{base}/api/v1/MachineFeature/MainMotor/turnOn". An unmapped feature throws inside the
        /// try block and yields false; otherwise the result is whatever the executor's Post
        /// reports.
        /// </summary>
        public bool ToggleMachineFeature(MachineFeature feature, bool newState)
        {
            try
            {
                var requestUri = string.Format("{0}/{1}/{2}/{3}", _apiUrl, "api/v1/MachineFeature", this.MapFeatureToControllerName(feature), this.MapStateToAction(newState));
                return this._httpRequestExecutor.Post(requestUri, new StringContent(string.Empty));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null on an empty body or any failure. A JSON body of "null" deserializes to
        /// null, so the dereference throws and is caught, which also yields null.
        /// </summary>
        public MachineStateDetails GetMachineStateDetails()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", _apiUrl, "api/v1/MachineState/FeatureStates");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    var detailsDto = JsonConvert.DeserializeObject<MachineFeatureStatesDto>(response);

                    return new MachineStateDetails(detailsDto.Description,
                                                   detailsDto.CurrentBendPart,
                                                   detailsDto.EngineState,
                                                   detailsDto.FrontLightState,
                                                   detailsDto.BackLightState,
                                                   detailsDto.LaserState,
                                                   detailsDto.EnergySaverState,
                                                   detailsDto.OilCoolerState,
                                                   detailsDto.UpperToolClampingState,
                                                   detailsDto.LowerToolClampingState);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Failure and a genuine Unknown view return the same value, so callers cannot tell them
        /// apart. An enum value outside the five mapped ones throws in the mapper and ends here
        /// too.
        /// </summary>
        public MachineState GetMachineView()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", _apiUrl, "api/v1/MachineState/CurrentView");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    var dto = JsonConvert.DeserializeObject<MachineStateViewDto>(response);
                    return this.MapMachineState(dto.Current);
                }
            }
            catch (Exception)
            {
            }

            return MachineState.Unknown;
        }

        /// <summary>
        /// Sends a PUT to the same URL that GetCurrentBendPart reads with GET. bendpartId travels
        /// as BendPartName, together with the savePendingChanges flag.
        /// </summary>
        public bool LoadBendPart(string bendpartId, bool savePendingChanges)
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", _apiUrl, "api/v1/BendPart/Current");
                var dto = new BendPartActionDto() { BendPartName = bendpartId, SavePendingChanges = savePendingChanges };
                var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                return this._httpRequestExecutor.Put(requestUri, content);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Mapping runs inside the try block, so any missing nested list or tool setup makes the
        /// whole call return null rather than a partial part.
        /// </summary>
        public BendPart GetCurrentBendPart()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", _apiUrl, "api/v1/BendPart/Current");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    var dto = JsonConvert.DeserializeObject<BendPartDto>(response);
                    return this.MapBendPart(dto);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// For example, page 2 and pageSize 20 request
        /// "{base}/api/v1/BendPart/Available?page=2&amp;pageSize=20". Both values are passed on
        /// unchecked. ConfigureAwait(false) lets the continuation run off the caller's context.
        /// </summary>
        public async Task<IEnumerable<AvailableBendPart>> GetAvailableBendParts(int page, int pageSize)
        {
            try
            {
                var requestUri = string.Format("{0}/{1}?page={2}&pageSize={3}", 
                _apiUrl, "api/v1/BendPart/Available", page, pageSize);
                string response = await this._httpRequestExecutor.GetAsync(requestUri).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    var dto = JsonConvert.DeserializeObject<List<AvailableBendPartDto>>(response);
                    // ToList forces the lazy Select to run here, so a mapping error is caught and
                    // yields the empty list.
                    return this.MapAvailableBendParts(dto).ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<AvailableBendPart>();
        }

        /// <summary>
        /// Unlike the inbound mapper, the outbound one never throws. A state it does not know is
        /// sent as EMachineStateView.Unknown.
        /// </summary>
        public bool RequestStateChange(MachineState state)
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", _apiUrl, "api/v1/MachineState/CurrentView");
                EMachineStateView stateView = this.MapMachineState(state);
                var dto = new MachineStateViewDto() { Current = stateView };
                var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                return this._httpRequestExecutor.Put(requestUri, content);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<CorrectionFavorite> GetCorrectionFavorites()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", _apiUrl, "api/v1/Production/CorrectionFavorites");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    var dto = JsonConvert.DeserializeObject<List<CorrectionFavoriteDto>>(response);
                    // Mapped here, inside the try, so a null element yields the fallback.
                    return this.MapCorrectionFavorites(dto).ToList();
                }
            }
            catch (Exception)
            {
            }

            return new List<CorrectionFavorite>();
        }

        /// <summary>
        /// Sends a PUT to the URL that GetCurrentProductionStep reads. The result is the executor's
        /// success flag.
        /// </summary>
        public bool GotoProductionStep(int stepId)
        {
            try
            {
                var requestUri = string.Format("{0}/api/v1/Production/CurrentProductionStep", _apiUrl);
                var dto = new ProductionActionDto(stepId);
                var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                return this._httpRequestExecutor.Put(requestUri, content);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The body is read as a bare JSON integer; for example, "3" gives 3. A failure or an empty
        /// body gives -1.
        /// </summary>
        public int GetCurrentProductionStep()
        {
            try
            {
                var requestUri = string.Format("{0}/api/v1/Production/CurrentProductionStep", this._apiUrl);
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    return JsonConvert.DeserializeObject<int>(response);
                }
            }
            catch (Exception)
            {
            }

            return -1;
        }

        /// <summary>
        /// Reuses the bend-part action DTO with only BendPartComment set; its other fields keep
        /// their defaults.
        /// </summary>
        public bool SetBendPartComment(string text)
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", this._apiUrl, "api/v1/BendPart/Comment");
                var dto = new BendPartActionDto() { BendPartComment = text };
                var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                return this._httpRequestExecutor.Put(requestUri, content);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null deserialized DTO throws on .Language and is caught, so it yields the empty string
        /// like any other failure.
        /// </summary>
        public string GetCurrentLanguage()
        {
            try
            {
                var requestUri = string.Format("{0}/api/v1/MachineState/CurrentLanguage", this._apiUrl);
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    return JsonConvert.DeserializeObject<LanguageDto>(response).Language;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// The body must be a plain boolean literal. bool.Parse accepts "true" or "false" in any
        /// case, but quoted JSON text such as "\"true\"" throws, which yields false.
        /// </summary>
        public bool HasBendPartPendingChanges()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", this._apiUrl, "api/v1/BendPart/ModificationState");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    return bool.Parse(response);
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// PollingIntervalMs is converted to a TimeSpan; for example, 500 becomes half a second.
        /// Returns null on failure, so callers must handle a missing mode.
        /// </summary>
        public NotificationMode GetNotificationMode()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", this._apiUrl, "api/v1/Notification/Mode");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    var dto = JsonConvert.DeserializeObject<NotificationModeDto>(response);
                    return new NotificationMode(dto.UsePolling, TimeSpan.FromMilliseconds(dto.PollingIntervalMs));
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the DTO's own list reference. It returns an empty list only when the request
        /// fails or the body is empty.
        /// </summary>
        public List<MessageTypes> GetNotifications()
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", this._apiUrl, "api/v1/Notification/PendingMessages");
                string response = this._httpRequestExecutor.Get(requestUri);

                if (!string.IsNullOrEmpty(response))
                {
                    var notifications = JsonConvert.DeserializeObject<NotificationsDto>(response);
                    return notifications.Notifications;
                }
            }
            catch (Exception)
            {
            }

            return new List<MessageTypes>();
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so no remote probe is made while the device reports no
        /// connection. 5000 is the probe timeout in milliseconds. Nothing here catches exceptions,
        /// and _gatewayUrl must already be set. Uri.Port supplies the scheme default when none is
        /// given, for example 80 for http.
        /// </summary>
        public async Task<bool> IsGatewayReachable()
        {
            return CrossConnectivity.Current.IsConnected && await CrossConnectivity.Current.IsRemoteReachable(_gatewayUrl.Host, _gatewayUrl.Port, 5000);
        }

        /// <summary>
        /// OvertakeMode is sent as its integer value; the DTO is built by MapCorrection.
        /// </summary>
        public bool ApplyCorrection(Correction correction)
        {
            try
            {
                var requestUri = string.Format("{0}/{1}", this._apiUrl, "api/v1/Production/Correction");
                var dto = this.MapCorrection(correction);
                var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                return this._httpRequestExecutor.Post(requestUri, content);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The Select is lazy; callers call ToList inside their try block.
        /// </summary>
        private IEnumerable<AvailableBendPart> MapAvailableBendParts(List<AvailableBendPartDto> parts)
        {
            return parts.Select(x => new AvailableBendPart(x.Name, x.Image));
        }

        private CorrectionActionDto MapCorrection(Correction correction)
        {
            return new CorrectionActionDto(correction.CorrectionType, correction.CorrectionValue, (int)correction.OvertakeMode);
        }

        /// <summary>
        /// Each step's raw PNG bytes are wrapped with the height and width that come with them.
        /// </summary>
        private List<ProductionStep> MapProductionSteps(List<ProductionStepDto> steps)
        {
            return steps.Select(x => new ProductionStep(x.StepId, new ImageData(x.Height, x.Width, x.RawPngData))).ToList();
        }

        private IEnumerable<CorrectionFavorite> MapCorrectionFavorites(List<CorrectionFavoriteDto> favorites)
        {
            return favorites.Select(x => new CorrectionFavorite(x.DisplayName, this.Map(x.CorrectionType), this.Map(x.Value), x.BendProcessStep));
        }

        /// <summary>
        /// This overload and the next one share the name Map and are chosen by parameter type,
        /// converting shared DTO types into model types.
        /// </summary>
        private CorrectionValue Map(Telnevel.Bending.Shared.DTOs.CorrectionValue value)
        {
            return new CorrectionValue(value.Value, value.Correction, value.Minimum, value.Maximum, value.Unit);
        }

        private Models.CorrectionType Map(CorrectionType type)
        {
            return new Models.CorrectionType(type.CorrectionId, type.IsAxisGroupPosition, type.IsAxisPosition, type.IsBendProcessParameter, type.IsMeasuredAngle, type.IsRelative);
        }

        /// <summary>
        /// Outbound direction: any state not listed becomes Unknown instead of throwing.
        /// </summary>
        private EMachineStateView MapMachineState(MachineState state)
        {
            switch (state)
            {
                case MachineState.Home:
                    return EMachineStateView.Home;
                case MachineState.Load:
                    return EMachineStateView.Load;
                case MachineState.Production:
                    return EMachineStateView.Production;
                case MachineState.ToolSetup:
                    return EMachineStateView.ToolSetup;
                default:
                    return EMachineStateView.Unknown;
            }
        }

        /// <summary>
        /// Inbound direction: throws on an unlisted value, and every caller catches the throw.
        /// </summary>
        private MachineState MapMachineState(EMachineStateView state)
        {
            switch (state)
            {
                case EMachineStateView.Unknown:
                    return MachineState.Unknown;
                case EMachineStateView.Home:
                    return MachineState.Home;
                case EMachineStateView.Load:
                    return MachineState.Load;
                case EMachineStateView.Production:
                    return MachineState.Production;
                case EMachineStateView.ToolSetup:
                    return MachineState.ToolSetup;
                default:
                    throw new ArgumentOutOfRangeException("state", state, null);
            }
        }

        private string MapStateToAction(bool state)
        {
            return state ? "turnOn" : "turnOff";
        }

        /// <summary>
        /// The returned names become a URL path segment. The two clamp features map to names ending
        /// in "Clamping", not the enum's own names.
        /// </summary>
        private string MapFeatureToControllerName(MachineFeature feature)
        {
            switch (feature)
            {
                case MachineFeature.MainMotor:
                    return "MainMotor";
                case MachineFeature.FrontLight:
                    return "FrontLight";
                case MachineFeature.BackLight:
                    return "BackLight";
                case MachineFeature.EnergySaver:
                    return "EnergySaver";
                case MachineFeature.OilCooling:
                    return "OilCooling";
                case MachineFeature.Laser:
                    return "Laser";
                case MachineFeature.UpperToolClamp:
                    return "UpperToolClamping";
                case MachineFeature.LowerToolClamp:
                    return "LowerToolClamping";
                default:
                    throw new ArgumentOutOfRangeException("feature", feature, null);
            }
        }

        /// <summary>
        /// ToolSetupPlan is a list of lists; the nested shape is kept, with each inner element
        /// mapped by MapStationSetup.
        /// </summary>
        private BendPart MapBendPart(BendPartDto bendPartDto)
        {
            var stationSetup = bendPartDto.ToolSetupPlan.Select(x => x.Select(this.MapStationSetup).ToList()).ToList();
            var process = this.MapProductionSteps(bendPartDto.BendProcess);
            return new BendPart(bendPartDto.Name, bendPartDto.Img3D, bendPartDto.Img2D, stationSetup, process, bendPartDto.Comment, bendPartDto.IsProducible);
        }

        /// <summary>
        /// Only the three images are null-checked. The tool setups, their ToolSegments and their
        /// ToolPosition are dereferenced directly, and any of them missing throws up to
        /// GetCurrentBendPart. The lower tool is built first, but the constructor takes the upper
        /// tool first.
        /// </summary>
        private ToolStationSetup MapStationSetup(ToolStationSetupDto setup)
        {
            var lower = setup.LowerToolSetup;
            ImageData lowerImage = null;
            if (lower.ToolImage != null)
            {
                lowerImage = new ImageData(lower.ToolImage.Height, lower.ToolImage.Width, lower.ToolImage.RawPngData);
            }
            var lowerSegments = lower.ToolSegments.Select(x => new ToolSegment(x.Length, x.UnitString, this.MapHorn(x.LeftHorn), this.MapHorn(x.RightHorn))).ToList();
            var lowerPos = new ToolPosition(lower.ToolPosition.LeftOffset, lower.ToolPosition.TotalLength, lower.ToolPosition.UnitString);
            var lowerTool = new ToolSetup(lower.Name, lowerPos, lowerSegments, lowerImage);

            var upper = setup.UpperToolSetup;
            ImageData upperImage = null;
            if (upper.ToolImage != null)
            {
                upperImage = new ImageData(upper.ToolImage.Height, upper.ToolImage.Width, upper.ToolImage.RawPngData);
            }
            var upperSegments = upper.ToolSegments.Select(x => new ToolSegment(x.Length, x.UnitString, this.MapHorn(x.LeftHorn), this.MapHorn(x.RightHorn))).ToList();
            var upperPos = new ToolPosition(upper.ToolPosition.LeftOffset, upper.ToolPosition.TotalLength, upper.ToolPosition.UnitString);
            var upperTool = new ToolSetup(upper.Name, upperPos, upperSegments, upperImage);

            ImageData setupImage = null;
            if (setup.SetupImage != null)
            {
                setupImage = new ImageData(setup.SetupImage.Height, setup.SetupImage.Width, setup.SetupImage.RawPngData);
            }
            return new ToolStationSetup(upperTool, lowerTool, setupImage);
        }

        /// <summary>
        /// A missing horn stays null in the model instead of failing the segment.
        /// </summary>
        private Models.Horn MapHorn(Telnevel.Bending.Shared.DTOs.Horn horn)
        {
            if (horn != null)
            {
                return new Models.Horn(horn.Height, horn.Length, horn.UnitString);
            }
            return null;
        }
    }
}
