/*
 * Keeps a timer and a priority flag for one setting, so a polling loop runs a read action at most
 * once per interval, or at once after a forced refresh.
 */
using System;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    public class SettingTimeoutAction
    {
        private Setting _setting;

        private DateTime _lastExecutionTime = DateTime.MinValue;

        public SettingTimeoutAction(ConfiguratorXmlData.Setting setting)
        {
            _setting = setting;
            Priority = 0;
        }

        public ConfiguratorXmlData.Setting SettingForUpdate
        {
            get { return _setting; }
        }

        public void EachDo(int interval, SettingUpdateAction action)
        {
            if (_lastExecutionTime == DateTime.MinValue || (DateTime.Now - _lastExecutionTime).TotalMilliseconds >= interval)
            {
                action.Invoke(_setting);
                _lastExecutionTime = DateTime.Now;
                Priority = 0;
            }
        }

        public void IncreasePriority()
        {
            // Resetting the time to MinValue makes the next EachDo call run the action whatever
            // the interval is; EachDo then clears Priority again.
            _lastExecutionTime = DateTime.MinValue;
            Priority = 1;
        }

        public int Priority
        {
            get;
            set;
        }
    }
}
