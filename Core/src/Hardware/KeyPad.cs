using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.SPOT.Hardware;
using Microsoft.SPOT;

namespace Core.Hardware
{
	/// <summary>
	/// Reads the front keys on one shared interrupt line, decides which key is down by polling each
	/// key pin, and forwards the press to OnKeyDown subscribers.
	/// </summary>
	public class KeyPad
	{
		public class KeyCode
		{
			/// <summary>
			/// Key codes are spaced by ten. SetKeyCode casts them to uint, so they must stay
			/// non-negative.
			/// </summary>
			public static int None = 0;
			public static int Power = 10;
			public static int Left = 20;
			public static int Up = 30;
			public static int Down = 40;
			public static int Right = 50;
			public static int Save = 60;
		}

		public enum SoundVolume
		{ 
			High = 3,
			Medium = 2,
			Low = 1,
			Off = 0
		}

		private NativeEventHandler keyDownHandler;
		public event NativeEventHandler OnKeyDown
		{
			// Subscribing and unsubscribing are serialized so that a change made during dispatch
			// does not race the handler list.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				keyDownHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				keyDownHandler -= value;
			}
		}

		InputPort keyUp;
		InputPort keyDown;
		InputPort keyLeft;
		InputPort keyRight;
		InputPort keyEnter;
		InputPort keyOn;
		
		public SoundVolume SoundVolumeLevel = SoundVolume.Low;

		/// <summary>
		/// SoundVolumeLevel as its number, 0 (off) to 3 (high).
		/// </summary>
		public byte Sounds
		{
			get { return (byte)SoundVolumeLevel; }
			set { SoundVolumeLevel = (SoundVolume)value; }
		}

		InterruptPort keyPressed;
		
		public uint keyCode = 0;
		
		static public bool HandlingKeypress = false;

		public static uint LastUnhandledKeyCode = 0u;

		DateTime emptyDateTime = new DateTime();

		long lastKeypress = 0;
		
		public bool OnlyAllowPower = true;

		/// <summary>
		/// Ignored the keypress that triggers this method. You can trigger this method manually with CheckKeys(). If Environemnt.KeyPad.IgnoreKeys is true the keys will be ignored completly. 
		/// </summary>
		public bool IgnoreKeys;

		/// <summary>
		/// Initialize class variables and interrupt-handler.
		/// </summary>
		public KeyPad()
		{
			// This edge interrupt only signals that some key changed. The individual key pins are
			// pulled up and read low while pressed.
			keyPressed = new InterruptPort(MCU.Pins.KEY_PRESSED, false, Port.ResistorMode.PullDown, Port.InterruptMode.InterruptEdgeHigh);
			keyUp = new InputPort(MCU.Pins.KEY_UP, false, Port.ResistorMode.PullUp);
			keyDown = new InputPort(MCU.Pins.KEY_DOWN, false, Port.ResistorMode.PullUp);
			keyLeft = new InputPort(MCU.Pins.KEY_LEFT, false, Port.ResistorMode.PullUp);
			keyRight = new InputPort(MCU.Pins.KEY_RIGHT, false, Port.ResistorMode.PullUp);
			keyEnter = new InputPort(MCU.Pins.KEY_ENTER, false, Port.ResistorMode.PullUp);
			keyOn = new InputPort(MCU.Pins.KEY_POWER, false, Port.ResistorMode.PullUp);

			keyPressed.OnInterrupt += new NativeEventHandler(MatrixKeyPad_OnInterrupt);
			
			// Enable the key interrupt when the class is initialized so we won't miss any keys
			keyPressed.EnableInterrupt();
		}

		/// <summary>
		/// Manually trigger the keyboard handler. Will also reset the check whether the same key alreday handled twice.
		/// </summary>
		/// <param name="aReset">Reset last unhandled key code?</param>
		public void CheckKeys(bool aReset)
		{
			if (aReset)
				LastUnhandledKeyCode = 0;
			
			CheckKeys();
		}

		/// <summary>
		///  Manually trigger the keyboard handler. Will not reset the check whether the same key alreday handled twice.
		/// </summary>
		public void CheckKeys()
		{
			MatrixKeyPad_OnInterrupt(0, 0, DateTime.Now);
		}

		/// <summary>
		/// Get the keycode for whichever key is pressed
		/// </summary>
		public void SetKeyCode()
		{
			// Only one key is reported per press, checked in the order Up, Down, Left, Right,
			// Save, Power. If no pin reads low, keyCode keeps its previous value.
			if (!keyUp.Read())
			{
				keyCode = (uint)KeyCode.Up;
				Environment.lastKeypress = DateTime.Now.Ticks;
			}
			else
				if (!keyDown.Read())
				{
					keyCode = (uint)KeyCode.Down;
					Environment.lastKeypress = DateTime.Now.Ticks;
				}
				else
					if (!keyLeft.Read())
					{
						keyCode = (uint)KeyCode.Left;
						Environment.lastKeypress = DateTime.Now.Ticks;
					}
					else
						if (!keyRight.Read())
						{
							keyCode = (uint)KeyCode.Right;
							Environment.lastKeypress = DateTime.Now.Ticks;
						}
						else
							if (!keyEnter.Read())
							{
								keyCode = (uint)KeyCode.Save;
								Environment.lastKeypress = DateTime.Now.Ticks;
							}
							else
								if (!keyOn.Read())
								{
									keyCode = (uint)KeyCode.Power;
									Environment.lastKeypress = DateTime.Now.Ticks;
								}
		}

		/// <summary>
		/// Play beep sound of volume level specified in Environment.KeyPad.SoundVolume
		/// </summary>
		public static void PlaySound()
		{
			// Any volume other than Low, Medium or High, including Off, produces no beep. The beep
			// lasts 2, 10 or 30 ms.
			if (Environment.KeyPad.SoundVolumeLevel != SoundVolume.Off)
			{
				if (Environment.KeyPad.SoundVolumeLevel == SoundVolume.Low)
				{
					Beeper.On(2);
				}
				if (Environment.KeyPad.SoundVolumeLevel == SoundVolume.Medium)
				{
					Beeper.On(10);
				}
				if (Environment.KeyPad.SoundVolumeLevel == SoundVolume.High)
				{
					Beeper.On(30);
				}

			}
		}

		/// <summary>
		/// Accept no keys until user has pressed at least one. 
		/// Will also beep.
		/// </summary>
		public void WaitForKeypress()
		{
			// Key handling is suspended here so that the press which ends the wait is not also
			// dispatched as a normal key.
			Environment.ResetKeyHandler();
			HandlingKeypress = false;
			Environment.KeyPad.IgnoreKeys = true;
			Environment.KeyPad.ReEnableKeyInterrupt();

			PlaySound();


			// Every key reads high while released, so this polls every 30 ms until any key goes
			// low.
			while (keyUp.Read() && keyDown.Read() && keyLeft.Read() && keyRight.Read() && keyEnter.Read() && keyOn.Read())
			{
				Thread.Sleep(30);
			}
			// Reset(true) re-reads the held key into keyCode, clears IgnoreKeys and
			// OnlyAllowPower, and re-arms the interrupt.
			Reset(true);
		}

		/// <summary>
		/// Will reset value key from pressed to not pressed. Needed if  you use Environment.Keypad.IgnoreKeys
		/// </summary>
		public void Reset(bool aSetKeyCode)
		{
			Environment.KeyPad.keyCode = 0;
			Environment.KeyPad.OnlyAllowPower = false;
			Environment.KeyPad.IgnoreKeys = false;
			Environment.KeyPad.SetKeyCode();
			Environment.lastKeypress = 0;
			Environment.KeyPad.ReEnableKeyInterrupt();

			Environment.ResetKeyHandler();
		}

		private void MatrixKeyPad_OnInterrupt(uint ColPinId, uint State, DateTime time)
		{
			// While IgnoreKeys is set, presses are dropped entirely and the interrupt is not
			// re-armed here.
			if (IgnoreKeys) return;

			SetKeyCode();

			try
			{
				// A press that arrives while another is still being dispatched is only remembered
				// in LastUnhandledKeyCode. Right is never remembered this way.
				if (HandlingKeypress)
				{
					if (keyCode == KeyCode.Down ||
						keyCode == KeyCode.Up ||
						keyCode == KeyCode.Left ||
						keyCode == KeyCode.Right ||
						keyCode == KeyCode.Power ||
						keyCode == KeyCode.Save)
					{
						if (keyCode != KeyCode.Right)
						{
							LastUnhandledKeyCode = keyCode;
						}
					}

					ReEnableKeyInterrupt();
				}
				else
				{
					LastUnhandledKeyCode = 0;

					if (keyCode == KeyCode.Down ||
							keyCode == KeyCode.Up ||
							keyCode == KeyCode.Left ||
							keyCode == KeyCode.Right ||
							keyCode == KeyCode.Power ||
							keyCode == KeyCode.Save)
					{
						// Save re-arms the interrupt before dispatch, and the other keys re-arm it
						// after dispatch. Save also skips ResetKeyHandler at the end.
						if (keyCode == KeyCode.Save)
						{
							ReEnableKeyInterrupt();
						}

						// While only Power is allowed, Power triggers the emergency SD card
						// shutdown and sets IgnoreKeys, so every later key is ignored until Reset.
						if (OnlyAllowPower && keyCode == KeyCode.Power)
						{
							IgnoreKeys = true;
							HandlingKeypress = true;
							SDCard.EmergencyShutdown(true);
							HandlingKeypress = false;
						}
						else
						{
							HandlingKeypress = true;

							// Subscribers receive the key code in the first argument and an empty
							// DateTime.
							if (keyDownHandler != null && keyDownHandler.Method != null)
								keyDownHandler(keyCode, 0, emptyDateTime);
						}

						if (keyCode != KeyCode.Save)
						{
							ReEnableKeyInterrupt();
							Environment.ResetKeyHandler();
						}
					}
					else
					{
						ReEnableKeyInterrupt();
						Environment.ResetKeyHandler();
					}

					HandlingKeypress = false;
				}
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached) Debug.Print(e.Message);

				Lamp.Off();

				try
				{
					ReEnableKeyInterrupt();
				}
				catch (Exception ea)
				{
					if (Debugger.IsAttached) Debug.Print(ea.Message);
				}

				Environment.ResetKeyHandler();
				HandlingKeypress = false;
				Debug.GC(true);
			}

			// keyCode is cleared after every interrupt, so a stale code cannot be dispatched
			// twice.
			keyCode = 0;
			lastKeypress = DateTime.Now.Ticks;
		}

		public void ReEnableKeyInterrupt()
		{
			// Pending interrupt state is cleared before enabling, so no earlier edge fires
			// immediately.
			keyPressed.ClearInterrupt();
			((NativeEventDispatcher)keyPressed).EnableInterrupt();
		}

		/// <summary>
		/// Re-arms the keys so that Power is still read while the UI blocks; OnlyAllowPower is left
		/// as it is.
		/// </summary>
		public void AllowPowerReset()
		{
			IgnoreKeys = false;
			ReEnableKeyInterrupt();
		}

		public void DisableKeyInterrupt()
		{
			((NativeEventDispatcher)keyPressed).DisableInterrupt();
		}
	}
}
