/*
 * Contract that returns a named XML configuration document for a component.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    public interface IQueryComponentConfiguration
    {
        XDocument GetConfigurationDocument(string component, string name);
    }
}
