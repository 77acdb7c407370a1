using System;

namespace NetCommonLib
{
    /// <summary>
    /// A quantity with its unit, e.g. 1.5 "mg".
    /// </summary>
    [Serializable]
    public class UnitValue
    {
        public double value;
        public string unit;

        public UnitValue()
        {
        }

        public UnitValue(UnitValue aOther)
        {
            value = aOther.value;
            unit = aOther.unit;
        }
    }
}
