// Part of the simulator stand-in (see Program.cs): its data file, what a real engine would hold.
// An XML file of this class (XmlSerializer), made by whoever starts the stand-in; element names
// are the field names below and those of the NetRpcLib classes, e.g.
//   <Catalog><ExecutionMode>SERVER</ExecutionMode><Themes><string>Day</string></Themes>
//     <Patients><PatientDescription><id>p1</id><name>Adult</name>...</PatientDescription></Patients>
//     <AuscultationPresets><Preset Id="heart"><string>Normal</string></Preset></AuscultationPresets>
//     <Trends><Trend><id>1</id><displayName>Sepsis</displayName><length>600</length></Trend></Trends>
//     <Variables><Variable Name="Score" Value="0" /></Variables> ...</Catalog>
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NetCommonLib;
using NetRpcLib;

namespace SimulatorService
{
    public class Catalog
    {
        public ExecutionMode ExecutionMode;
        public List<string> Themes = new List<string>();
        public List<PatientDescription> Patients = new List<PatientDescription>();
        public List<DrugAdminInfo> Drugs = new List<DrugAdminInfo>();
        public List<EventInfo> KnownEvents = new List<EventInfo>();
        public List<ProbableEvent> ProbableEvents = new List<ProbableEvent>();
        public List<string> MonitorLayouts = new List<string>();
        public List<ModelControlVariable> ModelControlVariables = new List<ModelControlVariable>();
        public List<Preset> AuscultationPresets = new List<Preset>();
        public List<MDNSServiceItemBase> Services = new List<MDNSServiceItemBase>();
        public List<Trend> Trends = new List<Trend>();
        public List<string> Handlers = new List<string>();
        public List<ExtendedStateInfo> States = new List<ExtendedStateInfo>();
        public List<Variable> Variables = new List<Variable>();

        public class Preset
        {
            [XmlAttribute] public string Id;
            [XmlElement("string")] public List<string> Values = new List<string>();
        }

        public class Trend : NamedId
        {
            public int length;
        }

        public class Variable
        {
            [XmlAttribute] public string Name;
            [XmlAttribute] public string Value;
        }

        public static Catalog Load(string aFile)
        {
            using (var reader = File.OpenText(aFile))
                return (Catalog)new XmlSerializer(typeof(Catalog)).Deserialize(reader);
        }
    }
}
