/*
 * Copies PLC module expression entries to the system clipboard as XAML text and rebuilds them as
 * new module entries on paste. StorePasteList keeps only expression entries, turns each into a
 * CApPasteEntry, tags the set with the current study's external id and stores the serialized text
 * under a format named after this class. On the read side, GetClipboardData checks that the XAML
 * creates only the listed paste types before parsing it. IsPasteDataAvailable also requires the
 * stored study id to match the current one. CreatePasteEntries rebuilds each expression from its
 * persistent string, looks up its result signal by id and adds entries to the module.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xaml;
using Tecnomatix.Engineering;
using EngineeringInternalExtension;

namespace SolroTor.ModuleEditor
{
    [Serializable()]
    public class CApPasteData
    {
        public string StudyId { get; set; }
        public IEnumerable<CApPasteEntry> PasteList { get; set; }

        //for serialization
        public CApPasteData()
        {
        }

        private CApPasteData(string studyId, IEnumerable<CApPasteEntry> pasteList)
        {
            StudyId = studyId;
            // Copying into a List runs the lazy Where/Select query from StorePasteList at this
            // point, so XAML serialization writes a concrete list; List<CApPasteEntry> is also one
            // of the types the reader accepts back.
            PasteList = new List<CApPasteEntry>(pasteList);
        }

        private static string CurrentStudyId
        {
            get
            {
                // Stays empty when no study is open or its external id is null, so data stored in
                // that state matches again whenever the same condition holds.
                string currentStudyId = string.Empty;
                if (TxApplication.ActiveDocument.CurrentStudy != null && TxApplication.ActiveDocument.CurrentStudy.ProcessModelId.ExternalId != null)
                {
                    currentStudyId = TxApplication.ActiveDocument.CurrentStudy.ProcessModelId.ExternalId;
                }
                return currentStudyId;
            }
        }

        public static bool IsPasteDataAvailable
        {
            get
            {
                CApPasteData pasteData = GetClipboardData();
                // Paste is offered only for data copied in the same study, compared by external
                // id; a clipboard without this format or with rejected content gives false.
                return (pasteData != null && CurrentStudyId == pasteData.StudyId);
            }
        }

        /// <summary>
        /// The same string is used by SetData, ContainsData and GetData, so writer and reader must
        /// agree on it.
        /// </summary>
        private static string ClipboardFormat = typeof(CApPasteData).FullName;

        /// <summary>
        /// Only these CLR types may appear as XAML objects; NullExtension covers properties saved
        /// as null, such as a SignalId left unset.
        /// </summary>
        private static readonly Type[] PasteDataTypes =
        {
            typeof(CApPasteData), typeof(CApPasteEntry), typeof(List<CApPasteEntry>), typeof(string), typeof(NullExtension)
        };

        /// <summary>
        /// Reads every XAML node and returns false at the first start-object node whose type is
        /// unresolved or not in PasteDataTypes; member and value nodes are not checked. Running it
        /// before XamlServices.Parse means parsing goes ahead only for text that creates just these
        /// types.
        /// </summary>
        private static bool ContainsOnlyPasteDataTypes(string xaml)
        {
            using (var reader = new XamlXmlReader(new StringReader(xaml)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XamlNodeType.StartObject &&
                        (reader.Type == null || reader.Type.UnderlyingType == null || Array.IndexOf(PasteDataTypes, reader.Type.UnderlyingType) < 0))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static void StorePasteList(IEnumerable<CUiPlcModuleEntry> entriesList)
        {
            // Statement and simple-call entries are dropped here; only expression entries are
            // copied.
            IEnumerable<CApPasteEntry> pasteList = entriesList.Where(entry => entry is CUiPlcModuleExpressionEntry).Select(entry => new CApPasteEntry(entry as CUiPlcModuleExpressionEntry));

            CApPasteData pasteData = new CApPasteData(CurrentStudyId, pasteList);

            // XamlServices.Save relies on the public parameterless constructors and public
            // settable properties of CApPasteData and CApPasteEntry.
            string serializedPasteData = XamlServices.Save(pasteData);
            Clipboard.SetData(ClipboardFormat, serializedPasteData);
        }

        private static IEnumerable<CApPasteEntry> GetPasteList()
        {
            CApPasteData pasteData = GetClipboardData();
            if (pasteData != null)
            {
                return pasteData.PasteList;
            }
            // No usable clipboard data gives an empty list, so CreatePasteEntries adds nothing;
            // the study id is not checked here.
            return new List<CApPasteEntry>();
        }

        /// <summary>
        /// Without afterEntry, entries are appended in clipboard order. With it, each one is
        /// inserted directly after afterEntry, so the list is reversed first: for copied A,B,C
        /// after X, inserting C, then B, then A gives X,A,B,C. The returned list follows insertion
        /// order, which is reversed in that case.
        /// </summary>
        public static IEnumerable<ITxPlcModuleEntry> CreatePasteEntries(ITxPlcModule module, ITxPlcModuleEntry afterEntry = null)
        {
            IEnumerable<CApPasteEntry> pasteList = GetPasteList();
            List<ITxPlcModuleEntry> newEntries = new List<ITxPlcModuleEntry>();

            if (afterEntry != null)
            {
                //insert in descending order because we want to insert after current line
                pasteList = pasteList.Reverse();
            }
            foreach (CApPasteEntry pasteEntry in pasteList)
            {
                ITxExpression expression = TxPlcExpressionEx.GetExpressionFromPersistentString(pasteEntry.PersistentString);
                ITxObject resultSignal = TxApplication.ActiveDocument.GetObjectById(pasteEntry.SignalId);

                ITxPlcSignal resultPlcSignal = resultSignal as ITxPlcSignal;

                // Entries whose signal id does not resolve to an ITxPlcSignal are skipped without
                // notice, so the result can be shorter than the clipboard list.
                if (resultPlcSignal != null)
                {
                    if (afterEntry != null)
                    {
                        newEntries.Add(module.AddEntryAfter(resultPlcSignal, expression, afterEntry));
                    }
                    else
                    {
                        newEntries.Add(module.AddEntry(resultPlcSignal, expression));
                    }
                }
            }
            return newEntries;
        }

        private static CApPasteData GetClipboardData()
        {
            CApPasteData pasteData = null;
            // Returns null when the format is absent or the type check fails; otherwise the stored
            // text is parsed and cast back.
            if (Clipboard.ContainsData(ClipboardFormat))
            {
                var data = Clipboard.GetData(ClipboardFormat);
                string xamlText = data.ToString();
                if (ContainsOnlyPasteDataTypes(xamlText))
                {
                    var xamlData = XamlServices.Parse(xamlText);
                    pasteData = (CApPasteData)xamlData;
                }
            }
            return pasteData;
        }
    }
}
