/*
 * Holds dialogue lines with their left and right portrait speakers, and maps them to and from an
 * XML DialogueCollection document through XmlSerializer. Reading and writing use a file path, and
 * reading can also use a string.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Dialogue
{
    /// <summary>
    /// Stored as an XML attribute; the other public fields become child elements named after the
    /// fields.
    /// </summary>
    [XmlAttributeAttribute("name")]
    public string Name;
    public int timeSinceStart = 0;
    public string characterLeftName;
    public string portraitLeftMessage;
    
    public string characterRightName;
    public string portraitRightMessage;
}

[XmlRootAttribute("DialogueCollection")]
public class DialogueContainer
{
    [XmlArrayAttribute("Dialogues"), XmlArrayItemAttribute("Dialogue")] 
    public System.Collections.Generic.List<Dialogue> dialogues = new System.Collections.Generic.List<Dialogue>();

    /// <summary>
    /// FileMode.Create overwrites an existing file at the path.
    /// </summary>
    void Save (string path) {
		var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DialogueContainer));
		using(var stream = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
			serializer.Serialize(stream, this);
		}
	}
	
	public static DialogueContainer Load (string path) {
		var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DialogueContainer));
		using(var stream = new System.IO.FileStream(path, System.IO.FileMode.Open)) {
			// A null XmlResolver keeps the reader from fetching external resources referenced by
			// the document.
			using(var reader = System.Xml.XmlReader.Create(stream, new System.Xml.XmlReaderSettings { XmlResolver = null })) {
				// The as cast yields null if the root does not deserialize to a DialogueContainer.
				return serializer.Deserialize(reader) as DialogueContainer;
			}
		}
	}
	
	static DialogueContainer LoadFromText(string text) {
		var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DialogueContainer));
		using(var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(text), new System.Xml.XmlReaderSettings { XmlResolver = null })) {
			return serializer.Deserialize(reader) as DialogueContainer;
		}
	}
}
