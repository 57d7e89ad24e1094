// Stand-in for InControl (and the game's PlayerActions set built on it): buttons and sticks whose states the host sets.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    // A button. The host sets whether it is held; WasPressed/WasReleased are true during the first
    // frame after the change (Time.frameCount is the frame last run when the host sets it).
    public class OneAxisInputControl
    {
        private bool pressed;
        private int changedAtFrame = -1;

        public bool IsPressed => pressed;
        public bool WasPressed => pressed && Time.frameCount == changedAtFrame + 1;
        public bool WasReleased => !pressed && Time.frameCount == changedAtFrame + 1;
        /// <summary>
        /// The value here is only 0 or 1, since the host sets a held state. InControl reports the
        /// control's analog value.
        /// </summary>
        public float Value => pressed ? 1f : 0f;

        public void SetPressed(bool pressed)
        {
            if (this.pressed != pressed)
            {
                this.pressed = pressed;
                changedAtFrame = Time.frameCount;
            }
        }
    }

    public class InputControl : OneAxisInputControl
    {
    }

    public class PlayerAction : OneAxisInputControl
    {
    }

    // A stick: the value the host sets, or (built from four buttons) right - left, up - down.
    public class TwoAxisInputControl
    {
        private Vector2 value;

        public virtual Vector2 Value => value;
        public float X => Value.x;
        public float Y => Value.y;

        public void SetValue(Vector2 value)
        {
            this.value = value;
        }

        public static implicit operator Vector2(TwoAxisInputControl control) => control.Value;
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        private readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        public PlayerTwoAxisAction()
        {
        }

        public PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        public override Vector2 Value => positiveX == null ? base.Value
            : new Vector2(positiveX.Value - negativeX.Value, positiveY.Value - negativeY.Value);
    }

    public class PlayerActions
    {
        // null: the keyboard and mouse.
        public InputDevice Device;
        public readonly PlayerAction Fire = new PlayerAction();
        public readonly PlayerAction Block = new PlayerAction();
        public readonly PlayerAction Jump = new PlayerAction();
        public readonly PlayerAction Left = new PlayerAction();
        public readonly PlayerAction Right = new PlayerAction();
        public readonly PlayerAction Up = new PlayerAction();
        public readonly PlayerAction Down = new PlayerAction();
        public readonly PlayerTwoAxisAction Move;
        public readonly PlayerTwoAxisAction Aim = new PlayerTwoAxisAction();

        public PlayerActions()
        {
            Move = new PlayerTwoAxisAction(Left, Right, Down, Up);
        }

        public static PlayerActions CreateWithKeyboardBindings()
        {
            return new PlayerActions();
        }

        public static PlayerActions CreateWithControllerBindings()
        {
            return new PlayerActions();
        }
    }

    public class InputDevice
    {
        public string Name { get; }
        public readonly InputControl Action1 = new InputControl();
        public readonly InputControl Action2 = new InputControl();
        public readonly InputControl Action3 = new InputControl();
        public readonly InputControl Action4 = new InputControl();

        public InputDevice(string name)
        {
            Name = name;
        }
    }

    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();

        public static ReadOnlyCollection<InputDevice> ActiveDevices => devices.AsReadOnly();

        public static void AttachDevice(InputDevice device)
        {
            if (!devices.Contains(device))
            {
                devices.Add(device);
            }
        }
    }
}
