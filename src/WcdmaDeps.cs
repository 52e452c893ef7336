using System;

using Agilent.SA.Types;

namespace Agilent.SA.Measurements.WcdmaDeps
{
    /// <summary>
    /// The superior for the "Hsdpa Enable" setting.
    /// </summary>
    public class HsdpaEnableDepInfo : Common.DR.DataObjDepInfo
    {
        public HsdpaEnableDepInfo(IDataDictionary data)
            : base(data["Hsdpa Enable"], data, null)
        {
        }
    }

    /// <summary>
    /// Couples "Hspa Plus Enable" to "Hsdpa Enable": HSPA+ extends HSDPA, so HSPA+ goes off when
    /// HSDPA goes off.
    /// </summary>
    public class HspaPlusEnableCoupledDepInfo : Common.DR.DataObjDepInfo
    {
        public HspaPlusEnableCoupledDepInfo(IDataDictionary data)
            : base(data.SafeGet<IBooleanParameter>("Hspa Plus Enable"), data, new Type[] { typeof(HsdpaEnableDepInfo) })
        {
        }

        public override void Adjust()
        {
            IBooleanParameter hsdpaEnable = _data.SafeGet<IBooleanParameter>("Hsdpa Enable");
            if (!hsdpaEnable.Value)
            {
                ((IBooleanParameter)_externalObj).Value = false;
            }
        }
    }
}
