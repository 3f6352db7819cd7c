// ReSharper disable once CheckNamespace
namespace SolroTor.ImportAML
{
    using Tecnomatix.Engineering;
    using Tecnomatix.Engineering.Plc;

    internal abstract class CApLBDataVariable
    {
        public string Name { get; set; }

        public string TypeString { get; set; }

        public CApLBDataTypeEnum Type { get; set; }

        public CApLBImportVariableStatusEnum ImportStatus { get; set; }

        public ITxPlcLogicBehaviorElement CreatedPlcElement { get; set; }

        /// <summary>
        /// Only NotImported or Success can be replaced, so once any other status is set, later
        /// updates are ignored.
        /// </summary>
        public void UpdateImportStatus(CApLBImportVariableStatusEnum status)
        {
            if (this.ImportStatus == CApLBImportVariableStatusEnum.NotImported ||
                this.ImportStatus == CApLBImportVariableStatusEnum.Success)
            {
                ImportStatus = status;
            }
        }

        public bool IsImported()
        {
            // Success alone is not enough: a PLC element must also have been created. A Success
            // status with no element therefore counts as failed in HasImportFailed.
            return this.ImportStatus == CApLBImportVariableStatusEnum.Success && this.CreatedPlcElement != null;
        }

        public bool HasImportFailed()
        {
            return this.ImportStatus != CApLBImportVariableStatusEnum.NotImported && !this.IsImported();
        }
    }
}
