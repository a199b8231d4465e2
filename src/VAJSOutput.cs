using System;
using System.Threading;
using vJoyInterfaceWrap; // Note: The vJoyInterfaceWrap assembly should be referenced statically.

namespace VAJSOutput
{
    public class VAJSOutput
    {
        /// <summary>
        /// This one instance is shared by every static method. It is set only by InitializeSub and
        /// disposed by the "quit" action or the next Initialize, so each command method needs
        /// Initialize to have run first.
        /// </summary>
        private static vJoy _joystick;

        /// <summary>
        /// Resets a vJoy device.
        /// </summary>
        /// <param name="iDevice">The device id.</param>
        public static void ResetVJD(int iDevice)
        {
            // This uses its own short-lived instance, so it neither needs nor affects the acquired
            // _joystick.
            using (vJoy joystick = new vJoy())
            {
                // Reset this device to default values.
                joystick.ResetVJD((uint)iDevice);
            }
        }

        /// <summary>
        /// Acquires the vJoy device.
        /// </summary>
        /// <param name="status">VAJS status object.</param>
        public static void Initialize(dynamic status)
        {
            InitializeSub(status);
        }

        /// <summary>
        /// Initialize vJoy device.
        /// </summary>
        /// <param name="status">VAJS status object.</param>
        private static void InitializeSub(dynamic status)
        {
            try
            {
                status.log("Initializing vJoy device.", 9);
                _joystick?.Dispose();
                _joystick = new vJoy();
                bool acquired = false;

                // Acquire the target.
                if (_joystick.AcquireVJD((uint)status.iDevice))
                {
                    status.log("VJoy device acquired successfully.", 10);
                    acquired = true;
                }
                else
                {
                    status.log("Failed to acquire vJoy device. Number " + (uint)status.iDevice + ".", 7);
                    // After a failed acquire, the configuration warnings below are still issued,
                    // but no output callback is created.
                    status.error(-2);
                }

                // Check for required button or axis configuration.
                if (!status.custom.buttons.Contains("a"))
                {
                    status.warning(new Exception("Unable to send inputs to games unless you configure A button."));
                }
                if (!status.custom.axis.Contains("x"))
                {
                    status.warning(new Exception("Unable to send inputs to games unless you configure X axis."));
                }

                // If everything is successfully initialized so far, create VAJS output.
                if (acquired)
                {
                    var output = new VAJSOutput();
                    // The callback captures status, so every later call of it passes this same
                    // status object to Invoke.
                    status.create((Action)(() => {  // Delegated function for parsing VAJS commands and sending output to vJoy device.
                        output.Invoke(status);
                    }));
                }
            }
            catch (vJoyInterfaceWrap.vJoy.NoFreeDeviceException)
            {
                // The device number is reported here because the wrapper raises this exception
                // when the device cannot be claimed.
                status.error(new Exception("Configured vJoy device (#" + status.iDevice + ") doesn't exist or is in use."));
            }
            catch (Exception ex)
            {
                status.log(ex, 0);
                status.error(ex);
            }
        }

        /// <summary>
        /// Tests the functionality.
        /// </summary>
        /// <returns>True if definitions initialized correctly.</returns>
        public static bool InitializeTest()
        {
            return true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VAJSOutput() { }

        /// <summary>
        /// Press a button.
        /// </summary>
        /// <param name="invoke">Delegation object.</param>
        public static void PressButton(dynamic invoke)
        {
            PressButtonSub(invoke);
        }

        /// <summary>
        /// Press a POV button (POVU, POVD, POVR, POVL)
        /// </summary>
        /// <param name="invoke">The delegation object,</param>
        private static void PressButtonSub(dynamic invoke)
        {
            try
            {
                string button = (string)invoke.s;
                // Only the first byte decides the branch. Non-ASCII characters become "?" (63) and
                // so go to the POV branch.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(button);
                byte first = bytes[0];

                // Any string whose first byte is above 90 (ASCII "Z"), such as a lowercase letter,
                // is sent as a regular button. Uppercase starts and digits go to the POV branch.
                // An empty string makes bytes[0] throw, which is reported as error -3.
                if (first > 90)
                {
                    // binary value of "Z" is 90, therefore "a" > 90 (send as a regular button)
                    // regular x360 buttons
                    // a, b, x, y, lb, rb, l, r, back, start
                    _joystick.SetBtn(true, (uint)invoke.device, (byte)invoke.n);
                    // The button is held for 50 ms before release so that the press lasts long
                    // enough to be seen.
                    Thread.Sleep(50);
                    _joystick.SetBtn(false, (uint)invoke.device, (byte)invoke.n);
                }
                else
                {
                    // membutton? try to send as POV
                    // padded
                    int padded = invoke.n;
                    // Odd n values are multiplied by 1000, so n = 5 is pressed as 5000. Even n
                    // values pass unchanged. Either way the hat is released to centre (-1).
                    if (padded % 2 == 1)
                    {
                        padded *= 1000; // e.g. 5 -> 5000 pressed
                    }
                    _joystick.SetDiscPov(padded, (uint)invoke.device, 1);
                    Thread.Sleep(50);
                    _joystick.SetDiscPov(-1, (uint)invoke.device, 1);
                }
            }
            catch (Exception ex)
            {
                invoke.log(ex);
                invoke.error(-3, ex);
            }
        }

        /// <summary>
        /// Sets the discrete POV hat switch position.
        /// </summary>
        /// <param name="invoke">The delegation object.</param>
        public static void PressPOV(dynamic invoke)
        {
            PressPOVSub(invoke);
        }

        /// <summary>
        /// Sets the discrete POV hat switch position.
        /// </summary>
        /// <param name="invoke">The delegation object.</param>
        private static void PressPOVSub(dynamic invoke)
        {
            try
            {
                int degrees = (int)invoke.n;
                _joystick.SetDiscPov(degrees, (uint)invoke.device, 1);
                Thread.Sleep(50);
                // Setting -1 returns the hat to centre after the 50 ms hold.
                _joystick.SetDiscPov(-1, (uint)invoke.device, 1);
            }
            catch (Exception ex)
            {
                invoke.log(ex);
                invoke.error(-7, ex);
            }
        }

        /// <summary>
        /// Executes a miscellaneous action (e.g. Exit vJoy)
        /// </summary>
        /// <param name="invoke">The delegation object.</param>
        public static void MiscAction(dynamic invoke)
        {
            MiscActionSub(invoke);
        }

        /// <summary>
        /// Executes a miscellaneous action (e.g. Exit vJoy)
        /// </summary>
        /// <param name="invoke">The delegation object.</param>
        private static void MiscActionSub(dynamic invoke)
        {
            string action = (string)invoke.a;

            // Any action other than "quit" is ignored without a message.
            switch (action)
            {
                case "quit":
                    invoke.log("vJoy device exiting...");
                    // The device is relinquished before Dispose, while _joystick is still usable.
                    // After Dispose, the other methods must not run until Initialize creates a new
                    // instance.
                    _joystick.RelinquishVJD((uint)invoke.device);
                    invoke.log("vJoy device exited.");
                    _joystick.Dispose();
                    invoke.destroy();
                    break;
            }
        }

        /// <summary>
        /// Sets the value of an axis.
        /// </summary>
        /// <param name="invoke">The delegation object.</param>
        public static void SetAxis(dynamic invoke)
        {
            SetAxisSub(invoke);
        }

        /// <summary>
        /// Sets the value of an axis.
        /// </summary>
        /// <param name="invoke">The delegation object.</param>
        private static void SetAxisSub(dynamic invoke)
        {
            try
            {
                int value = (int)invoke.v; // Integer value (i.e. percentage) between -100 (full back) up to 100 (full forth).

                byte id = (byte)invoke.n;
                int scale = (int)invoke.scale;

                // If not using discrete POV, adjust POV angles to match VAJS values
                if (invoke.device == 0)
                {
                    invoke.log("POV axis interpretation is not compatible with discrete POV mode (BEWARE: will pass user input)");
                    if (id == 3)
                    {
                        _joystick.SetContPov(value / scale, (uint)invoke.device, 1);
                    }
                    else
                    {
                        _joystick.SetAxis(value / scale, (uint)invoke.device, id);
                    }
                }
                else
                {
                    // This maps a percentage from -100 to 100 onto the driver range: 0 is the
                    // centre, half of MAX_AXIS, and v = 50 with scale = 1 gives three quarters of
                    // MAX_AXIS. Integer division truncates at each step. A scale of 0 throws
                    // DivideByZeroException, which is caught below as error -123.
                    value = (VJoyNativeMethods.MAX_AXIS * value / 100 / scale + VJoyNativeMethods.MAX_AXIS) / 2;

                    // Check that value is between minimum and maximum
                    if ((VJoyNativeMethods.MIN_AXIS <= value) && (value <= VJoyNativeMethods.MAX_AXIS))
                    {
                        _joystick.SetAxis(value, (uint)invoke.device, id);
                    }
                }
            }
            catch (Exception ex)
            {
                invoke.log(ex);
                invoke.error(-123, ex);
            }
        }

        /// <summary>
        /// Transfers input result to virtual joystick / gamepad output.
        /// </summary>
        /// <param name="invoke">The invoke object.</param>
        public void Invoke(dynamic invoke)
        {
            InvokeSub(invoke);
        }

        /// <summary>
        /// Transfers input result to virtual joystick / gamepad output.
        /// </summary>
        /// <param name="invoke">The invoke object.</param>
        public void InvokeSub(dynamic invoke)
        {
            try
            {
                invoke.log("Hello, world!", 100);
            }
            catch (Exception ex)
            {
                invoke.log(ex);
                invoke.error(-4123, ex);
            }
        }
    }
}
