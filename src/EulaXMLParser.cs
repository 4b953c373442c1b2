/*
 * Turns EULA markup into ContentNode values, one per header or paragraph element, appended to the
 * caller's sections list in document order.
 */
using System.Collections;
using UnityEngine;

public static class EulaXMLParser {

  private const string HEADER = "header";
  private const string PARAGRAPH = "paragraph";

	public struct ContentNode{
		public enum ContentType {HEADER, PARAGRAPH};
		public ContentType Type;
		public string Content;
		public ContentNode(ContentType type) {
			Type = type;
			Content = "";
		}
	}
  /// <summary>
  /// Only the last text inside an element is kept. ContentNode is a struct, so Add stores a copy
  /// and later edits to node leave added entries alone. XmlResolver is null, so no external
  /// resources are fetched.
  /// </summary>
  public static void ParseEulaXML(string xmlString, ArrayList sections){
    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new System.IO.StringReader(xmlString));
    reader.XmlResolver = null;
		ContentNode node = new ContentNode(ContentNode.ContentType.PARAGRAPH);
    reader.MoveToContent();
		
    while (reader.Read()){
      switch (reader.NodeType){
        case System.Xml.XmlNodeType.Element:
					if(reader.Name.Equals(HEADER)) {
						node = new ContentNode(ContentNode.ContentType.HEADER);
					}
					else if(reader.Name.Equals(PARAGRAPH)) {
						node = new ContentNode(ContentNode.ContentType.PARAGRAPH);
					}
          break;
        case System.Xml.XmlNodeType.Text:
					node.Content = reader.Value;
          break;
        case System.Xml.XmlNodeType.EndElement:
					if(reader.Name.Equals(HEADER) || reader.Name.Equals(PARAGRAPH)) {
						sections.Add(node);
					}
					break; 
      }
    }
  }
}
