namespace Dorvorio.Shared.Models.Internal.InfoPanels
{
	/// <summary>
	/// Wire form of InfoPanelViewModel as stored in InfoPanelData.json; the id is kept as text.
	/// </summary>
	public class InfoPanelViewModelDto
	{
		public string id { get; set; }
		public string ContentId { get; set; }
		public string ReferenceContentType { get; set; }
		public string ReferenceContentId { get; set; }
		public string ReferenceDataType { get; set; }
		public string ReferenceContentName { get; set; }
		public SerializableInfoPanelViewModel TabsViewModel { get; set; }
	}
}
