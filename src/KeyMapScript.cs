/*
 * Maps key-code strings to the five actions RED to MIX_POWER through a string array indexed by
 * enum value. Start allocates the array and then calls loadXml, which either reads keymap.xml or
 * fills in defaults when the file is absent. saveXml writes the current mapping back in the layout
 * loadXml reads. Every accessor needs Start to have run first.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

public class KeyMapScript : MonoBehaviour
{
    public enum KEYMAP
    {
        RED,
        BLUE,
        GREEN,
        YELLOW,
        MIX_POWER,
        NO_MATCH
    }

    private string[] keyMap;
    private string fileName = "keymap.xml";

    public void setKey(string keycode, KEYMAP keymap)
    {
        keyMap[(int)keymap] = keycode;
    }

    public KEYMAP getKey(string keycode)
    {
        // Slots are checked in enum order, so a key code bound to two slots resolves to the lower
        // one: "Red" in slots 0 and 2 returns RED.
        if (keycode == keyMap[0])
        {
            return KEYMAP.RED;
        }
        if (keycode == keyMap[1])
        {
            return KEYMAP.BLUE;
        }
        if (keycode == keyMap[2])
        {
            return KEYMAP.GREEN;
        }
        if (keycode == keyMap[3])
        {
            return KEYMAP.YELLOW;
        }
        if (keycode == keyMap[4])
        {
            return KEYMAP.MIX_POWER;
        }

        return KEYMAP.NO_MATCH;
    }

    public string getKey(KEYMAP keymap)
    {
        return keyMap[(int)keymap];
    }

    public bool loadXml()
    {
        FileInfo fi = new FileInfo(fileName);
        // A missing file still counts as a successful load once the defaults are set.
        if (!fi.Exists)
        {
            setWithDefault();
            return true;
        }

        // XML 파일 읽기
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        WWW xmlWWW = new WWW("file://" + fi.FullName);
        xmlDocument.LoadXml(xmlWWW.data);
        // XML 요소(엘리먼트) 추출
        XmlNodeList Elements = xmlDocument.GetElementsByTagName("key");

        // XML 요소(엘리먼트) 추출
        XmlNodeList Towers = xmlDocument.GetElementsByTagName("button");

        // the length of keymap is KEYMAP.NO_MATCH
        for (int i = 0; i < (int)KEYMAP.NO_MATCH; ++i)
        {
            // The i-th key element is paired with the i-th button element, and the key's text
            // picks the slot. For example, key "3" with button "Q" sets the YELLOW slot to "Q".
            keyMap[Convert.ToInt32(Elements[i].InnerText)] = Towers[i].InnerText;
        }

        return true;
    }

    public void saveXml()
    {
        XmlTextWriter writer = new XmlTextWriter(fileName, null);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteComment("Don\'t modify this file.");
        writer.WriteStartElement("root");

        for (int i = 0; i < (int)KEYMAP.NO_MATCH; ++i)
        {
            writer.WriteStartElement("keyMap");
            // The slot index is written as text, such as "4" for MIX_POWER.
            writer.WriteElementString("key", "" + i);
            writer.WriteElementString("button", keyMap[i]);
            writer.WriteEndElement();
        }

        writer.WriteEndElement();
        writer.WriteEndDocument();
        writer.Close();
    }

    private void setWithDefault()
    {
        keyMap[0] = "Red";
        keyMap[1] = "Blue";
        keyMap[2] = "Green";
        keyMap[3] = "Yellow";
        keyMap[4] = "MixPower";
    }

    // Use this for initialization
    void Start()
    {
        // NO_MATCH is 5, which equals the number of real slots.
        keyMap = new string[(int)KEYMAP.NO_MATCH];
        if (!loadXml())
            setWithDefault();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
