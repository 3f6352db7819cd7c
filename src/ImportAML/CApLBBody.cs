// ReSharper disable once CheckNamespace
namespace SolroTor.ImportAML
{
    using System.Collections.Generic;
    using Tecnomatix.Engineering;

    internal class CApLBBody
    {
        public CApLBBodyLanguageTypeEnum Language { get; set; }

        public bool ParsingResult { get; set; }

        public List<System.Tuple<string, string>> Assignments { get; set; }   

        public CApLBImportBodyStatusEnum ImportStatus { get; set; }

        /// <summary>
        /// Only NotImported or Success can be replaced, so once any other status is set, later
        /// updates are ignored and that status stays.
        /// </summary>
        public void UpdateImportStatus(CApLBImportBodyStatusEnum status)
        {
            if(this.ImportStatus == CApLBImportBodyStatusEnum.NotImported ||
                this.ImportStatus == CApLBImportBodyStatusEnum.Success)
            {
                ImportStatus = status;
            } 
        }

        public bool IsImported()
        {
            return this.ImportStatus == CApLBImportBodyStatusEnum.Success;
        }

        public bool HasImportFailed()
        {
            // Failed means a status was set and it is anything other than Success.
            return this.ImportStatus != CApLBImportBodyStatusEnum.NotImported && !this.IsImported();
        }
    }
}
