/*
 * Maps an XML Error document's code, message and authentication detail onto string fields.
 */
using System;
using System.Xml.Serialization;

namespace Azure.StorageServices
{
  [Serializable]
  [XmlRoot("Error")]
  public class ErrorResult
  {
    public string Code;
    public string Message;
    public string AuthenticationErrorDetail;
  }
}
