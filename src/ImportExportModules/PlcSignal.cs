/*
 * Snapshots a live simulation signal into string attributes for XmlSerializer, which needs the
 * parameterless constructor to read them back.
 */
using System;
using System.Xml.Serialization;
using Tecnomatix.Engineering;

namespace SolroTor.ImportExportModules
{
    public class PlcSignal
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string HardwareType { get; set; }

        [XmlAttribute]
        public string Memory { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Address { get; set; }

        [XmlAttribute]
        public string Comment { get; set; }

        public PlcSignal()
        {
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a PlcSignal becomes null here, so the typed overload returns
            // false.
            return Equals(obj as PlcSignal);
        }

        public bool Equals(PlcSignal other)
        {
            if (other == null) { return false; }

            return (this.Name == other.Name) && (this.Type == other.Type) && (this.HardwareType == other.HardwareType) && (this.Memory == other.Memory);
        }

        public PlcSignal(ITxPlcSignal signal)
        {
            Name = ((ITxObject)signal).Name;
            Type = signal.DataType.ToString();
            HardwareType = SignalTypeToString(signal);
            // Upper-cased, so Equals compares the memory area in one casing.
            Memory = signal.Memory.ToString().ToUpper();
            int bitAddress;
            int wordAddress;
            signal.Address.GetAddress(out wordAddress, out bitAddress);
            // If either value is -1, Address stays empty; otherwise it is the first out value, a
            // dot, then the second, e.g. 3 and 5 give "3.5".
            if (wordAddress != -1 && bitAddress != -1)
                Address = wordAddress.ToString() + "." + bitAddress.ToString();
            else
                Address = "";
            Comment = signal.Comment;
        }

        public static string SignalTypeToString(ITxPlcSignal signal)
        {
            // Keeps the text after the last dot and drops two more characters, e.g. "A.TxFoo"
            // gives "Foo"; without a dot, the first two characters are dropped.
            string txt = signal.ToString();
            int start = txt.LastIndexOf(".");
            start = start != -1 ? start + 1 : 0;
            return txt.Substring(start + 2);
        }
    }
}
