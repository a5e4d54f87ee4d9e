// Gateway stand-in: one press brake's state in memory, seeded from machine.json and changed by
// the app's requests. Each change is told to the gateway's listeners as a notification.
using System.Text.Json;
using Telnevel.Bending.Shared.DTOs;
using Telnevel.Bending.Shared.Notifications;

namespace Gateway
{
    public class MachineData
    {
        public string Description { get; set; }
        public string Language { get; set; }
        public string CurrentBendPart { get; set; }
        /// <summary>
        /// On or off by the feature's name in the REST path; a feature left out is reported as null.
        /// </summary>
        public Dictionary<string, bool> Features { get; set; }
        public List<BendPartData> BendParts { get; set; }
    }

    public class BendPartData : BendPartDto
    {
        public List<CorrectionFavoriteDto> CorrectionFavorites { get; set; }
    }

    public class Machine
    {
        readonly object _lock = new object();
        readonly MachineData _data;
        /// <summary>
        /// Each part as last saved; a discard goes back to it.
        /// </summary>
        readonly Dictionary<string, string> _saved;

        public Machine(MachineData data)
        {
            _data = data;
            _saved = data.BendParts.ToDictionary(x => x.Name, x => JsonSerializer.Serialize(x));
        }

        public event Action<MessageTypes> Changed;

        public EMachineStateView View { get; private set; } = EMachineStateView.Home;
        public int Step { get; private set; } = 1;
        public bool HasPendingChanges { get; private set; }
        public string Language => _data.Language;
        public BendPartData CurrentPart => Part(_data.CurrentBendPart);

        public MachineFeatureStatesDto FeatureStates()
        {
            lock (_lock)
            {
                bool? state(string name) => _data.Features.TryGetValue(name, out var on) ? on : null;
                return new MachineFeatureStatesDto
                {
                    Description = _data.Description,
                    CurrentBendPart = _data.CurrentBendPart,
                    EngineState = state("MainMotor") ?? false,
                    FrontLightState = state("FrontLight"),
                    BackLightState = state("BackLight"),
                    LaserState = state("Laser"),
                    EnergySaverState = state("EnergySaver"),
                    OilCoolerState = state("OilCooling"),
                    UpperToolClampingState = state("UpperToolClamping"),
                    LowerToolClampingState = state("LowerToolClamping"),
                };
            }
        }

        public List<AvailableBendPartDto> AvailableParts(int page, int pageSize)
        {
            return _data.BendParts.Skip(page * pageSize).Take(pageSize).Select(x => new AvailableBendPartDto { Name = x.Name, Image = x.Img2D }).ToList();
        }

        public bool SwitchFeature(string feature, bool on)
        {
            lock (_lock)
            {
                if (!_data.Features.ContainsKey(feature))
                {
                    return false;
                }
                _data.Features[feature] = on;
            }
            Changed?.Invoke(MessageTypes.FeaturesChanged);
            return true;
        }

        public void ChangeView(EMachineStateView view)
        {
            View = view;
            Changed?.Invoke(MessageTypes.MachineStateChanged);
        }

        /// <summary>
        /// Loads a part by name, saving or discarding the pending changes of the current one; an
        /// unknown name is refused.
        /// </summary>
        public bool LoadPart(string name, bool savePendingChanges)
        {
            var stepChanged = false;
            lock (_lock)
            {
                var part = Part(name);
                if (part == null)
                {
                    return false;
                }
                if (HasPendingChanges)
                {
                    var current = CurrentPart;
                    if (savePendingChanges)
                    {
                        _saved[current.Name] = JsonSerializer.Serialize(current);
                    }
                    else
                    {
                        _data.BendParts[_data.BendParts.IndexOf(current)] = JsonSerializer.Deserialize<BendPartData>(_saved[current.Name]);
                    }
                }
                HasPendingChanges = false;
                _data.CurrentBendPart = part.Name;
                stepChanged = Step != 1;
                Step = 1;
            }
            Changed?.Invoke(MessageTypes.BendPartChanged);
            if (stepChanged)
            {
                Changed?.Invoke(MessageTypes.BendProcessChanged);
            }
            ChangeView(EMachineStateView.Home);
            return true;
        }

        public void SetComment(string comment)
        {
            lock (_lock)
            {
                CurrentPart.Comment = comment;
                HasPendingChanges = true;
            }
            Changed?.Invoke(MessageTypes.BendPartChanged);
        }

        public bool GotoStep(int step)
        {
            if (step < 1 || step > CurrentPart.BendProcess.Count)
            {
                return false;
            }
            Step = step;
            Changed?.Invoke(MessageTypes.BendProcessChanged);
            return true;
        }

        /// <summary>
        /// Sets the correction of the current step's favorite with that correction id.
        /// </summary>
        public bool ApplyCorrection(int correctionId, double value)
        {
            lock (_lock)
            {
                var favorite = CurrentPart.CorrectionFavorites
                    .Where(x => x.CorrectionType.CorrectionId == correctionId)
                    .OrderBy(x => x.BendProcessStep == Step - 1 ? 0 : 1)
                    .FirstOrDefault();
                if (favorite == null)
                {
                    return false;
                }
                favorite.Value.Correction = value;
                HasPendingChanges = true;
            }
            Changed?.Invoke(MessageTypes.BendPartChanged);
            return true;
        }

        BendPartData Part(string name)
        {
            return _data.BendParts.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
