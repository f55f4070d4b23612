/*
 * Keeps the latest known state of one pump and mirrors each change into the matching PumpListener
 * member, plus a line on Listener.DebugMessage. Most setters return early on an unchanged value,
 * so listeners hear only real changes. IsConnected and Mode publish on every set, and ModelName
 * and SerialNumber publish whenever the trimmed value is not blank. String fields start as "--",
 * the same text the listener starts with.
 */
using CORE;
using CORE.Utilities;
using CORE.ViewModels;
using CoreBluetooth.Extensions;
using ReactiveUI;
using System;


namespace CoreBluetooth.Device {
    public class PumpInfo {

        private string _name = "--";
        private string _modelName = "--";
        private string _serialNumber = "--";

        /// <summary>
        /// Every setter writes to Listener, so the listener given here must not be null.
        /// </summary>
        public PumpInfo(PumpListener listener) {
            Listener = listener;
        }

        public PumpListener Listener { get; private set; }

        public ReactiveList<AlarmViewModel> Alarms { get; } = new ReactiveList<AlarmViewModel>();

        public void ClearAlarms() {
            // The list edit and the HaveAlarms update go to Helpers.UI.Run together in one
            // callback.
            CoreBluetooth.Helpers.UI.Run(() => {
                Alarms.Clear();
                Listener.HaveAlarms.Update(false);
            });
        }

        /// <summary>
        /// HaveAlarms turns true on every add and returns to false only through ClearAlarms.
        /// </summary>
        public void AddAlarms(AlarmViewModel alarm) {
            CoreBluetooth.Helpers.UI.Run(() => {
                Alarms.Add(alarm);
                Listener.HaveAlarms.Update(true);
            });
        }

        private bool _isConnected;
        public bool IsConnected {
            get => _isConnected;
            // No equality check here, so every set is published, even a repeat; going to false
            // also sets LoadingState to false.
            set {
                _isConnected = value;
                Listener.IsConnected.Update(_isConnected);
                Listener.DebugMessage.Update($"IsConnected: {_isConnected}");
                if (!_isConnected) Listener.LoadingState.Update(false);
            }
        }

        private bool _isRemoteControlled;
        public bool IsRemoteControlled {
            get => _isRemoteControlled;
            set 
            {
                if (_isRemoteControlled == value) return;
                _isRemoteControlled = value;
                Listener.IsRemoteControlled.Update(_isRemoteControlled);
                Listener.DebugMessage.Update($"Remote: {_isRemoteControlled}");
            }
        }

        private bool _isPadlockOn;
        public bool IsPadlockOn {
            get => _isPadlockOn;
            set { 
                if (_isPadlockOn == value) return;
                _isPadlockOn = value;
                Listener.IsPadlockOn.Update(_isPadlockOn);
                Listener.DebugMessage.Update($"AppStatus(IsPadLocked): {_isPadlockOn}");
            }
        }

        private Flow _flow = Flow.FromLH(-1);
        public Flow Flow {
            get => _flow;
            set {
                // Null is ignored, and so is any change in Value smaller than 0.01: for example
                // 120.004 after 120.0 is dropped, while 120.02 is published.
                if (value == null || Math.Abs(_flow.Value - value.Value) < 0.01) return;
                _flow = value;
                Listener.Flow.Update(_flow.ToString());
                Listener.DebugMessage.Update($"Volume: {_flow.ToString()}");
            }
        }

        /// <summary>
        /// Compares the ToLH() value against 200 inclusive: 200 counts as under, 200.5 does not.
        /// </summary>
        public bool FlowUnderRedLine => Flow.ToLH() <= 200;

        private Head _head = Head.FromMCA(-1);
        public Head Head {
            get => _head;
            set {
                // Same null and 0.01 rules as Flow, starting from -1 through Head.FromMCA.
                if (value == null || Math.Abs(_head.Value - value.Value) < 0.01) return;
                _head = value;
                Listener.Head.Update(_head.ToString());
                Listener.DebugMessage.Update($"Pressure: {_head.ToString()}");
            }
        }

        private string _rotation = "--";
        public string Rotation {
            get => _rotation;
            set {
                // A null value always passes the guard, so assigning null stores and publishes
                // null even when the field is already null, while a non-null repeat is skipped;
                // the string setters below follow the same pattern.
                if (_rotation == value && value != null) return;
                _rotation = value;
                Listener.Rotation.Update(_rotation);
                Listener.DebugMessage.Update($"Rotation: {_rotation}");
            }
        }

        private string _power = "--";
        public string Power {
            get => _power;
            set {
                if (_power == value && value != null) return;
                _power = value;
                Listener.Power.Update(_power);
                Listener.DebugMessage.Update($"Power: {_power}");
            }
        }


        private string _workhours = "--";
        public string Workhours {
            get => _workhours;
            set {
                if (_workhours == value && value != null) return;
                _workhours = value;
                Listener.WorkTime.Update(_workhours);
                Listener.DebugMessage.Update($"WorkTime: {_workhours}");
            }
        }

        private string _shutdowns = "--";
        public string Shutdowns {
            get => _shutdowns;
            set {
                if (_shutdowns == value && value != null) return;
                _shutdowns = value;
                Listener.Shutdowns.Update(_shutdowns);
                Listener.DebugMessage.Update($"Shutdowns: {_shutdowns}");
            }
        }

        private string _energy = "--";
        public string Energy {
            get => _energy;
            set {
                if (_energy == value && value != null) return;
                _energy = value;
                Listener.Energy.Update(_energy);
                Listener.DebugMessage.Update($"Energy: {_energy}");
            }
        }

        private string _rotorBlocks = "--";
        public string RotorBlocks {
            get => _rotorBlocks;
            set {
                if (_rotorBlocks == value && value != null) return;
                _rotorBlocks = value;
                Listener.RotorBlocks.Update(_rotorBlocks);
                Listener.DebugMessage.Update($"RotorBlocks: {_rotorBlocks}");
            }
        }


        private string _stepLosses = "--";
        public string StepLosses {
            get => _stepLosses;
            set {
                if (_stepLosses == value && value != null) return;
                _stepLosses = value;
                Listener.StepLosses.Update(_stepLosses);
                Listener.DebugMessage.Update($"StepLosses: {_stepLosses}");
            }
        }


        private bool _airDetect;
        public bool AirDetect {
            get => _airDetect;
            set {
                if (_airDetect == value) return;
                _airDetect = value;
                Listener.AirDetect.Update(_airDetect);
                Listener.DebugMessage.Update($"AirDetect: {_airDetect}");
            }
        }

        private string _underVolt = "--";
        public string UnderVolt {
            get => _underVolt;
            set {
                if (_underVolt == value && value != null) return;
                _underVolt = value;
                Listener.UnderVolt.Update(_underVolt);
                Listener.DebugMessage.Update($"UnderVolt: {_underVolt}");
            }
        }


        private string _overVolt = "--";
        public string OverVolt {
            get => _overVolt;
            set {
                if (_overVolt == value && value != null) return;
                _overVolt = value;
                Listener.OverVolt.Update(_overVolt);
                Listener.DebugMessage.Update($"OverVolt: {_overVolt}");
            }
        }

        private int _motorSpeed = 100;
        public int MotorSpeed {
            get => _motorSpeed;
            set  {
                // Only 1 to 100 is accepted; 0, negatives and 101 leave the value as it is and
                // publish nothing.
                if (_motorSpeed == value || value <= 0 || value > 100) return;
                _motorSpeed = value;
                Listener.MotorSpeed.Update(_motorSpeed);
                Listener.DebugMessage.Update($"MotorSpeed : {_motorSpeed}");
            }
        }

        public string Name {
            get => _name; set {
                // The equality check compares the raw value, but the TrimNull result is what gets
                // stored; a value blank after TrimNull keeps the previous name.
                if (_name == value) return;
                if(string.IsNullOrWhiteSpace(value.TrimNull())) return;                
                _name = value.TrimNull();
                Listener.Name.Update(_name);
                Listener.DebugMessage.Update($"Name: {_name}");
            }
        }

        public string ModelName {
            get => _modelName; 
            set {
                // Unlike Name there is no equality check, so the same model name is published
                // again each time it is set.
                if (string.IsNullOrWhiteSpace(value.TrimNull())) return;                
                _modelName = value.TrimNull();
                Listener.ModelName.Update(_modelName);
                Listener.DebugMessage.Update($"PumpModelName: {_modelName}");
            }
        }

        public string SerialNumber {
            get => _serialNumber; 
            set {
                if (string.IsNullOrWhiteSpace(value.TrimNull())) return;
                _serialNumber = value.TrimNull();
                Listener.SerialCode.Update(_serialNumber);
                Listener.DebugMessage.Update($"SerialCode: {_serialNumber}");
            }
        }

        private PumpModeChartType _mode;
        public PumpModeChartType Mode {
            get => _mode;
            // Publishes even when Mode is set to its current value.
            set {
                _mode = value;
                Listener.Mode.Update(_mode);
                Listener.DebugMessage.Update($"Mode: {_mode}");
            }
        }

     



        private EModel _model;
        public EModel Model {
            get => _model; 
            set {
                // Publishes only on change; the field starts at the enum's default value, so
                // setting that value first publishes nothing.
                if (_model == value) return;
                _model = value;
                Listener.Model.Update(_model);
                Listener.DebugMessage.Update($"Model: {_model}");
            }
        }
    }
}
