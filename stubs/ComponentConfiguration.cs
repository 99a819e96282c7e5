// Stand-in for the suite's component configuration service: loads <folder>/<component>/<name>.xml.
using System.IO;
using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.Stubs
{
    public class ComponentConfiguration : IQueryComponentConfiguration
    {
        private readonly string folder;

        public ComponentConfiguration(string folder)
        {
            this.folder = folder;
        }

        public XDocument GetConfigurationDocument(string component, string name)
        {
            return XDocument.Load(Path.Combine(this.folder, component, name + ".xml"));
        }
    }
}
