/*
 * Maps one SettingData list to another SettingData list.
 */
using System.Collections.Generic;
using MelviLix.Data;

namespace MelviLix.Obsolete
{
    public interface IConvertSettings
    {
        List<SettingData> ConvertSettings(List<SettingData> input);
    }
}
