/*
 * Keeps a single app-wide input mode and tells listeners when it changes: Rc while the remote
 * receiver's controller is Open, Keyboard otherwise. The static constructor creates Instance,
 * subscribes to RCController state changes and applies the current state at once.
 */
using Dorleria.IA_Testing.RC_Controllers;
using NLog;
using System;

namespace Dorleria.IA_Testing.Input
{
    public class InputTypeService
    {
        public static InputTypeService Instance { get; }

        public EInputType CurrentInputType { get; private set; }

        public event Action<EInputType> InputTypeChanged
        {
            add
            {
                // A new handler is also called immediately with the current mode, so late
                // subscribers need not read CurrentInputType first.
                m_inputTypeChanged += value;
                value?.Invoke(CurrentInputType);
            }

            remove => m_inputTypeChanged -= value;
        }

        private Action<EInputType> m_inputTypeChanged;

        private static readonly ILogger s_logger;

        static InputTypeService()
        {
            s_logger = LogManager.GetCurrentClassLogger();
            // Instance is set before the first update because UpdateInputTypeByRcState writes
            // through it. The logger is set earlier still because SetInputType logs.
            Instance = new InputTypeService();
            RCController.Instance.OnPortStateChange += OnPortStateChange;
            UpdateInputTypeByRcState(RCController.Instance.State);
        }

        private static void OnPortStateChange(object rcController, ERCControllerState state)
        {
            UpdateInputTypeByRcState(state);
        }

        private static void UpdateInputTypeByRcState(ERCControllerState state)
        {
            // Only an open receiver gives remote input. Every other controller state falls back to
            // Keyboard.
            Instance.SetInputType(state == ERCControllerState.Open
                                      ? EInputType.Rc
                                      : EInputType.Keyboard);
        }

        private void SetInputType(EInputType inputType)
        {
            // There is no equality check: every controller state event logs and notifies, even
            // when the mode stays the same.
            s_logger.Info($"Input type changed to {inputType}");
            CurrentInputType = inputType;
            m_inputTypeChanged?.Invoke(CurrentInputType);
        }
    }
}
