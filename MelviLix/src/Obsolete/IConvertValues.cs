/*
 * Maps one ValueData list to another, as IConvertSettings does for settings.
 */
using System;
using System.Collections.Generic;
using MelviLix.Data;

namespace MelviLix.Obsolete
{
    public interface IConvertValues
    {
        List<ValueData> ConvertValues(List<ValueData> input);
    }
}
