/*
 * Loads game settings from an XML file into static fields and exposes them through read-only
 * static properties. GetXmlValues must run before any property is read; until then the properties
 * return false, zero or null. It reads the first element with each expected tag name anywhere in
 * the document, so element nesting does not matter. The three class constants are the player type
 * values that PlayerType is compared against elsewhere.
 */
using System;
using BelraDor;

using System.Xml;
using System.Xml.XPath;

namespace MBConfig
{
   public class ConfigGame
    {
       /// <summary>
       /// A relative path, resolved against the process's current directory when the file is
       /// loaded.
       /// </summary>
       protected static string  xmlLocation = "MBSettings.xml";
       protected static bool _enableFullScreen;
       protected static ushort _playerCount; //Max 4 players for now.
       protected static bool _enableLevelLoop;
       protected static bool _singlePlayerMode;
       protected static bool _usingKeyboard;
       protected static bool _enableNetwork;
       protected static string _serverIP;
       protected static ushort _clientCount;
       protected static ushort _screensPerClient;
       protected static ushort _guiScreenCount;
       public const int classBase = 0;
       public const int classHeavy = 1;
       public const int classDefender = 2;



       public static void GetXmlValues()
       {
           XmlDocument xDoc = new XmlDocument();
           // A null resolver means external resources referenced by the file, such as DTDs or
           // entities, are not fetched during the load.
           xDoc.XmlResolver = null;
           xDoc.Load(xmlLocation);
           // If a tag is missing, the node list is empty, indexing it gives null and reading
           // InnerText throws. Convert.ToBoolean accepts only true or false text, in any letter
           // case, and throws FormatException otherwise.
           XmlNodeList xni = xDoc.GetElementsByTagName("EnableFullScreen");
           _enableFullScreen = Convert.ToBoolean(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("GUIScreenCount");
           // ToUInt16 accepts 0 to 65535; a negative or larger value throws OverflowException and
           // non-numeric text throws FormatException, leaving fields read earlier already set.
           _guiScreenCount = Convert.ToUInt16(xni[0].InnerText);


           xni = xDoc.GetElementsByTagName("PlayerCount");
           _playerCount = Convert.ToUInt16(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("EnableLevelLoop");
           _enableLevelLoop = Convert.ToBoolean(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("SinglePlayerMode");
           _singlePlayerMode = Convert.ToBoolean(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("UsingKeyboard");
           _usingKeyboard = Convert.ToBoolean(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("EnableNetwork");
           _enableNetwork = Convert.ToBoolean(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("ServerIPAddress");
           // Stored as raw text with no parsing or validation.
           _serverIP = xni[0].InnerText;

           xni = xDoc.GetElementsByTagName("ClientCount");
           _clientCount = Convert.ToUInt16(xni[0].InnerText);

           xni = xDoc.GetElementsByTagName("ScreensPerClient");
           _screensPerClient = Convert.ToUInt16(xni[0].InnerText);

          
       }
       #region configuration properties

       public static ushort GUIScreenCount
       {
           get { return _guiScreenCount; }
           
       }


       public static bool EnableFullScreen
       {
           get { return _enableFullScreen; }
       }

       public static ushort PlayerCount
       {
           get { return _playerCount; }
           
       }

       public static bool EnableLevelLoop
       {
           get { return _enableLevelLoop; }
          
       }

       public static bool SinglePlayerMode
       {
           get { return _singlePlayerMode; }
          
       }

       public static bool UsingKeyboard
       {
           get { return _usingKeyboard; }
          
       }

        public static bool EnableNetwork
        {
            get { return _enableNetwork; }
           
        }

        public static string ServerIP
        {
            get { return _serverIP; }
           
        }

        public static ushort ClientCount
        {
            get { return _clientCount; }
            
        }

        public static ushort ScreensPerClient
        {
            get { return _screensPerClient; }
            
        }

       #endregion

    }
}
