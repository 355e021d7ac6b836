/*
 * Maps a container listing's EnumerationResults XML onto fields for XmlSerializer: the endpoint
 * attribute, then each container's name and properties.
 */
using System;
using System.Xml.Serialization;

namespace Azure.StorageServices
{
  [Serializable]
  [XmlRoot("EnumerationResults")]
  public class ContainerResults
  {
    [XmlAttribute("ServiceEndpoint")] public string ServiceEndpoint;
    [XmlArray("Containers")] public Container[] Containers;
  }


  [Serializable]
  public class Container
  {
    public string Name;
    [XmlElement("Properties")] public ContainerProperties Properties;
  }


  [Serializable]
  public class ContainerProperties
  {
    /// <summary>
    /// The XML element name contains a hyphen, so it is mapped explicitly; the value stays an
    /// unparsed string.
    /// </summary>
    [XmlElement("Last-Modified")] public string LastModified;

    public string Etag;
    public string LeaseStatus;
    public string LeaseState;
  }

}
