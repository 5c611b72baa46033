/*
 * Polls Unity's legacy joystick input for a configured list of devices and turns it into
 * per-element state and events. Awake stores the component as the static instance used by
 * GetDevice. Start builds each device's stick views. Every frame, Update has each Device poll its
 * bound axes and buttons by names of the form "joystick N analog M" and "joystick N button M".
 * Each Button and Analog keeps its current and previous reading, so edge and movement queries
 * work, and changes are raised at element, device and global level. Device settings round-trip
 * through JsonUtility as profiles.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Arugula;

namespace Arugula.Peripherals
{
	/// <summary>
	/// Simple class governing input actions for up to four devices. Reads the Unity joystick axes and buttons of each configured device.
	/// </summary>
	public class PadInput : MonoBehaviour
	{
		#region Delegates
		public delegate void DeviceButtonDelegate(Device device, Device.Button button);
		public delegate void DeviceAnalogDelegate(Device device, Device.Analog analog);
		public delegate void ButtonDelegate(Device.Button button);
		public delegate void AnalogDelegate(Device.Analog analog);
		#endregion
	
	
		[Serializable]
		public class Device
		{
			[Serializable]
			public class Button
			{
				#region Fields
				public event ButtonDelegate OnPressed = (a) => { };
				public event ButtonDelegate OnReleased = (a) => { };
				public ButtonType type;
				protected bool current;
				protected bool previous;
			
				protected float pressedTime; 
				protected float unscaledPressedTime;

				/// <summary>
				/// -1 marks an unbound button: Device.Update skips it, so its state never changes.
				/// </summary>
				public int index = -1;
				#endregion

				public Button() { }

				public Button(int index, ButtonType type)
				{
					this.index = index;
					this.type = type;
				}

				/// <summary>
				/// Call once per frame: previous takes the old value first, so WasPressed and
				/// WasReleased each hold for exactly one Update call.
				/// </summary>
				public void Update(bool val)
				{
					previous = current;
					this.current = val;
				
					if (WasPressed)
					{
						unscaledPressedTime = Time.unscaledTime;
						pressedTime = Time.time;
						OnPressed(this);
					}

					if(WasReleased) OnReleased(this);
				}
			
			

				public bool Pressed => current;
				public bool WasPressed => current && !previous;
				public bool WasReleased => !current && previous;

				/// <summary>
				/// Zero while up, except on the release frame, which still reports the full hold;
				/// pressed at unscaled time 3.0 and released at 3.5 reads 0.5.
				/// </summary>
				public float UnscaledPressedDuration
				{
					get
					{
						if (!Pressed && !WasReleased) return 0;
						return Time.unscaledTime - unscaledPressedTime;
					}
				}

				public float PressedDuration
				{
					get
					{
						if (!Pressed && !WasReleased) return 0;
						return Time.time - pressedTime;
					}
				}
				public override string ToString()
				{
					return $"[Button {this.index}] {this.type} {this.current}";
				}
			}

			[Serializable]
			public class Analog
			{
				public event AnalogDelegate OnMoved = (a) => { };
				public AnalogType type;
				public bool invert;
				[Range(0, 1)]public float deadzone;
				protected float current;
				protected float previous;
			
				public int index = -1;

				public Analog() {}
				public Analog(int index, AnalogType type)
				{
					this.index = index;
					this.type = type;
				}

				/// <summary>
				/// A reading whose magnitude is below deadzone becomes 0; others pass through
				/// unscaled and are negated if invert is set, so deadzone 0.2 with invert maps 0.15
				/// to 0 and 0.5 to -0.5.
				/// </summary>
				public void Update(float val)
				{
					previous = current;
					if (deadzone == 0) current = invert ? -val : val;
					else
					{
						if (Mathf.Abs(val) < deadzone) current = 0;
						else current = invert ? -val : val;
					}

					if (Moved) OnMoved(this);
				}

				public float Value => current;
				/// <summary>
				/// Exact float comparison, so any change at all, even slight noise above the
				/// deadzone, counts as movement.
				/// </summary>
				public bool Moved => previous != current;
				public override string ToString()
				{
					return $"[Analog {this.index}] {this.type} {this.Value}";
				}
			}
			#region Fields
			public int index;
			public event DeviceButtonDelegate OnButtonPressed = (a,b)=>{};
			public event DeviceButtonDelegate OnButtonReleased = (a,b)=>{};
			public event DeviceAnalogDelegate OnAxisMoved = (a,b)=>{};
		
			public string name = "Device";
			public List<Analog> Axes = new List<Analog>();
			public List<Button> Buttons = new List<Button>();

			public Stick LeftStick;
			public Stick RightStick;
			public Stick Hat;

			/// <summary>
			/// GetButton and GetAxis return these when no entry has the requested type; they sit in
			/// no list, so they are never updated and read as unpressed and zero.
			/// </summary>
			private static Button _nullButton = new Button();
			private static Analog _nullAnalog = new Analog();
			#endregion

			/// <summary>
			/// Looks up its two axes by type on every access, so it reflects the latest Update and
			/// gives 0 for an axis the device lacks.
			/// </summary>
			public class Stick
			{
				private AnalogType xType, yType;
				private Device device;
				public Stick(Device device, AnalogType x, AnalogType y)
				{
					this.device = device;
					this.xType = x;
					this.yType = y;
				}

				public float X => device.GetAxis(xType).Value;
				public float Y => device.GetAxis(yType).Value;
				public Vector2 Value => new Vector2(X, Y); 
			}
		
			public Device(int index)
			{
				this.index = index;
			}

			protected string GetButtonStr(Button button) => $"joystick {index} button {button.index}";
			protected string GetAxisStr(Analog axis) => $"joystick {index} analog {axis.index}";
	
			protected bool pressed(ButtonType type)
			{
				var b = GetButton(type);
				if (b != null) return b.Pressed;
				return false;
			}

			protected bool wasPressed(ButtonType type)
			{
				var b = GetButton(type);
				if (b != null) return b.WasPressed;
				return false;
			}

			protected bool wasReleased(ButtonType type)
			{
				var b = GetButton(type);
				if (b != null) return b.WasReleased;
				return false;
			}
		
			public Button GetButton(ButtonType type)
			{
				var button = Buttons.FirstOrDefault(x => x.type == type);
				if (button != null) return button;
				return _nullButton;
			}

			public Analog GetAxis(AnalogType type)
			{
				var axis = Axes.FirstOrDefault(x => x.type == type);
				if (axis != null) return axis;
				return _nullAnalog;
			}
			
			public bool GetRawButton(int index) => Input.GetKey($"joystick {this.index} button {index}");
			public float GetRawAnalog(int index) => Input.GetAxis($"joystick {this.index} analog {index}");
			/// <summary>
			/// Axes are polled before buttons. For each change, the element's own event fires first
			/// inside its Update, then this device's event, then the static one.
			/// </summary>
			public void Update()
			{
				foreach (var a in Axes)
				{
					if (a.index >= 0)
					{
						a.Update(Input.GetAxis(GetAxisStr(a)));
						if (a.Moved)
						{
							OnAxisMoved?.Invoke(this, a);
							PadInput.OnAnyAxisMoved(this, a);
						}
					}
				}

				foreach (var b in Buttons)
				{
					if (b.index >= 0)
					{
						b.Update(Input.GetKey(GetButtonStr(b)));
						if (b.WasPressed)
						{
							OnButtonPressed?.Invoke(this, b);
							PadInput.OnAnyButtonPressed(this, b);
						}

						if (b.WasReleased)
						{
							OnButtonReleased?.Invoke(this, b);
							PadInput.OnAnyButtonReleased(this, b);
						}
					}
				}
			}

			public override string ToString()
			{
				return $"[Device {this.index}] {this.name}";
			}
		}
		public enum AnalogType
		{
			Unknown = 0,
			LeftTrigger, RightTrigger,
			LeftStickX, LeftStickY,
			RightStickX, RightStickY,
			HatX, HatY
		}

		public enum ButtonType
		{
			Unknown = 0,
			Start, Select,
			A, B, X, Y,
			LeftBumper, RightBumper,
			LeftTrigger, RightTrigger,
			LeftStick, RightStick,
			Action1, Action2, Action3, Action4
		}
	
		public const int MaxDevices = 4;
		public const int MaxAnalog = 10;

		public static event DeviceButtonDelegate OnAnyButtonPressed = (a,b)=>{};
		public static event DeviceButtonDelegate OnAnyButtonReleased = (a,b)=>{};
		public static event DeviceAnalogDelegate OnAnyAxisMoved = (a,b)=>{};
	
		private static PadInput _inst;
	
		public List<Device> devices;
		public static Device GetDevice(int index) => _inst[index];
		/// <summary>
		/// Input.GetAxis throws for a name the Input Manager does not define, so probing the first
		/// and last names the constants imply (joystick 1 analog 0, joystick 4 analog 9) shows
		/// whether the axes were set up.
		/// </summary>
		public static bool ValidateInputManager()
		{
			try
			{
				Input.GetAxis("joystick 1 analog 0");
				Input.GetAxis($"joystick {MaxDevices} analog {MaxAnalog-1}");
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void Awake()
		{
			_inst = this;
		}

		/// <summary>
		/// The sticks are created here at runtime, so LeftStick, RightStick and Hat are null before
		/// Start.
		/// </summary>
		private void Start()
		{
			foreach (var dev in devices)
			{
				dev.LeftStick = new Device.Stick(dev, AnalogType.LeftStickX, AnalogType.LeftStickY);
				dev.RightStick = new Device.Stick(dev, AnalogType.RightStickX, AnalogType.RightStickY);
				dev.Hat = new Device.Stick(dev, AnalogType.HatX, AnalogType.HatY);
			}
		}

		private void Update()
		{
			foreach (var dev in devices)
			{
				dev.Update();
			}
		}
	
		/// <summary>
		/// Matches on each device's index field, not its list position; returns null if nothing
		/// matches.
		/// </summary>
		public Device this[int index] => devices.FirstOrDefault((x) => x.index == index);

		public bool LoadProfileJson(string json, int index)
		{
			var device = this[index];
			if (device == null) return false;
			try
			{
				// Overwrites the existing device's fields, then restores index so the profile
				// cannot rebind it to another joystick; a failure is logged and returns false.
				JsonUtility.FromJsonOverwrite(json, device);
				device.index = index;
			}
			catch (Exception e)
			{
				Debug.Log(e);
				return false;
			}
		
			return true;
		}

		public string GetProfileJson(int index)
		{
			return JsonUtility.ToJson(this[index], true);
		}
	
	}
}
