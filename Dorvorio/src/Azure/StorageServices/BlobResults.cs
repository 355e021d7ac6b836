/*
 * Describes the XML shape of a blob listing: the EnumerationResults root's endpoint and container
 * attributes and its Blobs array, read by XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace Azure.StorageServices
{
  [Serializable]
  [XmlRoot("EnumerationResults")]
  public class BlobResults
  {
    [XmlAttribute("ServiceEndpoint")] public string ServiceEndpoint;
    [XmlAttribute("ContainerName")] public string ContainerName;
    [XmlArray("Blobs")] public Blob[] Blobs;
  }

  [Serializable]
  public class Blob
  {
    public string Name;
    [XmlElement("Properties")] public BlobProperties Properties;
  }

}
