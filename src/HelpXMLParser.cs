using System;
using System.Collections;
using System.IO;
using System.Xml;

/// <summary>
/// Each help element adds its header attribute to categories and, when it closes, adds one section.
/// That section is a list of the img and text nodes inside it.
/// </summary>
public static class HelpXMLParser {

    public class ContentNode {
        public enum ContentType {
            IMG,
            TEXT
        }

        public int indent;
        public ContentType type = ContentType.TEXT;
        public string content = "";
    }

    const string HELP = "help";
    const string TEXT  = "text";
    const string IMG  = "img";
    const string HEADER = "header";
    const string INDENT = "indent";

    public static void ParseHelpXML(string xmlString, ArrayList categories, ArrayList sections) {		
        XmlTextReader reader  = new XmlTextReader(new StringReader(xmlString));
        // With no resolver, external DTDs and entities are never fetched while parsing.
        reader.XmlResolver = null;
        ArrayList currentSection = null;
        ContentNode contentNode = null;
        reader.MoveToContent();
        while (reader.Read()) {
            switch (reader.NodeType) {
            case XmlNodeType.Element: //element indicates a content block for the help screen
                // Only a help element with a header starts a new list, so categories and sections
                // line up by index.
                if (reader.Name.Equals(HELP) && reader.GetAttribute(HEADER) != null) {
                    currentSection = new ArrayList();
                    while (reader.MoveToNextAttribute()) {
                        if (reader.Name.Equals(HEADER)) {	
                            categories.Add(reader.Value);
                        }
                    }
                } else if (reader.Name.Equals(IMG) || reader.Name.Equals(TEXT)) {
                    contentNode = new ContentNode();
                    if (reader.Name.Equals(IMG)) {
                        contentNode.type = ContentNode.ContentType.IMG;
                    } else if (reader.Name.Equals(TEXT)) {
                        contentNode.type = ContentNode.ContentType.TEXT;
                    }
                    while (reader.MoveToNextAttribute()) {
                        if (reader.Name.Equals(INDENT)) {    
                            // A non-numeric indent makes Convert.ToInt32 throw, which ends the
                            // whole parse.
                            contentNode.indent = Convert.ToInt32(reader.Value);
                        }
                    }
                }
                break;
            case XmlNodeType.Text: //display text
                if (contentNode != null) {
                    // If an element has several text nodes, only the last one is kept.
                    contentNode.content = reader.Value;
                }
                break;
            case XmlNodeType.EndElement: //element is indicator for content block end
                if (reader.Name.Equals(HELP)) {
                    // A help section is added even when it holds no content nodes, but not for a
                    // help element without a header, which started no list.
                    if (currentSection != null) {
                        sections.Add(currentSection);
                    }
                    currentSection = null;
                }
                else if (currentSection != null) {
                    if (reader.Name.Equals(IMG) || reader.Name.Equals(TEXT)) {
                        currentSection.Add(contentNode);
                        contentNode = null;
                    }
                }
                break;
            }
        }
    }
}
