using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Text;
using System.Data;
using System.Collections;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Maps model operations to XML resources at BaseUrl. Each call blocks on one HttpWebRequest and
/// returns a ModelDriverStatus.
/// </summary>
public class NetworkModelDriver : IModelDriver {
	
	
	public const string URL_OVERRIDE = "URL_OVERRIDE";
	
	public const string TEXT_CONTENT_TYPE = "text/plain";
	public const string XML_CONTENT_TYPE = "application/xml";
	public const string UPLOAD_CONTENT_TYPE = "multipart/form-data; boundary={0}";
	
	
	public const string DELETE = "DELETE";
	public const string POST = "POST";
	public const string PUT = "PUT";
	public const string GET = "GET";
	
	public const string AMPERSAND = "&";
	public const string EQUALS = "=";
	public const string ARRAY_ENTRY_EQUALS = "[]=";
	public const string PLURALIZER = "s";
	public const string QUERY_STRING_INITIALIZER = "?";
	public const string XML_EXT = ".xml";
	
	public const string SIGNATURE_NAME = "signature";
	public const string PUBLIC_KEY_NAME = "app_key";
	
	private const string UserAgent = "Sonic Boom Client Restful Interface";
	private const int TimeoutDuration = 20000; //20 seconds
	
	private const string ModelNamePrefix = "Network";
	
	
	//if these are null, then the defaults stored in the menu environment class are used
	private static string baseUrl;
	private static string secretKey;
	private static string publicKey;
	
	private static UTF8Encoding utf8;
	
	public NetworkModelDriver()  {
    }

	
	public static string BaseUrl {
		get {
			// The value is cached on first read. Once it is non-null, later changes in
			// MenuEnvironment are not seen here.
			if(baseUrl == null) {
				baseUrl = MenuEnvironment.CurrentServer;
			}
			return baseUrl;
		}
	}
	
	public static string SecretKey {
		get {
			// Cached like BaseUrl. A null from MenuEnvironment makes requests go unsigned.
			if(secretKey == null) {
				secretKey = MenuEnvironment.CurrentSecretKey;
			}
			return secretKey;
		}
	}
	
	public static string PublicKey {
		get {
			if(publicKey == null) {
				publicKey = MenuEnvironment.CurrentPublicKey;
			}
			return publicKey;
		}
	}
	
	private string GetModelName(string ClassModelName) {
		// Strips the prefix, for example "NetworkSong" becomes "Song".
		if(ClassModelName.StartsWith(ModelNamePrefix)) {
			return ClassModelName.Substring(ModelNamePrefix.Length);
		}
		return ClassModelName;
	}
	
	public bool IsAsynchronous() {
		return true;
	}
	
	public ModelDriverStatus All(string modelName, out ArrayList records) {
		return All(modelName, null, out records);
	}
	
	public ModelDriverStatus All(string modelName, object conditions, out ArrayList records) {
		records = new ArrayList();
		
		modelName = GetModelName(modelName);
		// Collection URL, for example BaseUrl + "Songs.xml".
		string serverUrl = NetworkModelDriver.BaseUrl + modelName + NetworkModelDriver.PLURALIZER + NetworkModelDriver.XML_EXT;
		
		string queryString;
		if(conditions is Hashtable) {
			Hashtable properties = conditions as Hashtable;
			
			// The override replaces the path after BaseUrl. It is removed from the caller's
			// hashtable before signing, so it is neither sent nor signed, and the caller's table
			// is changed.
			if(properties.ContainsKey (URL_OVERRIDE)) {
				serverUrl = NetworkModelDriver.BaseUrl + properties[URL_OVERRIDE];
				properties.Remove(URL_OVERRIDE);
			}
			
			queryString = ConstructGetQueryString(properties, NetworkModelDriver.SecretKey, NetworkModelDriver.PublicKey);
			
		} else {
			queryString = ConstructGetQueryString(null, NetworkModelDriver.SecretKey, NetworkModelDriver.PublicKey);
		}
		serverUrl += QUERY_STRING_INITIALIZER + queryString;
		
		ModelDriverStatus status = ModelDriverStatus.Error;
		string response = GetServerResponse(serverUrl, NetworkModelDriver.GET);
		if(response != null) {
			PopulateArrayList(response, records);
			status = ModelDriverStatus.Success;
		}
		
		return status;
	}
	
	public ModelDriverStatus CreateSong(string modelName, byte[] bytes, string boundary, out Hashtable properties) {
		properties = new Hashtable();
		modelName = GetModelName(modelName);
		string serverUrl = NetworkModelDriver.BaseUrl + modelName + NetworkModelDriver.PLURALIZER + NetworkModelDriver.XML_EXT;
		
		string response = GetServerResponse(serverUrl, POST, bytes, string.Format(UPLOAD_CONTENT_TYPE, boundary));
		
		if(response == null) {
			return ModelDriverStatus.Error;
		}
		
		PopulateHashtable(response, properties);
		return ModelDriverStatus.Success;
	}
	
	public ModelDriverStatus Create(string modelName, bool forget, Hashtable properties) {
		
		modelName = GetModelName(modelName);
		string serverUrl = NetworkModelDriver.BaseUrl + modelName + NetworkModelDriver.PLURALIZER + NetworkModelDriver.XML_EXT;
		
		string xmlToSubmit = GenerateXML(modelName, properties);
		
		string response = GetServerResponse(serverUrl, NetworkModelDriver.POST, xmlToSubmit);

		if(response == null) {
			Util.Always_Log("Could Not Get Successful Response From Server For " + modelName + ".create");
			return ModelDriverStatus.Error;
		}
		
		// Without forget, the server's fields are written into the caller's hashtable, overwriting
		// matching keys.
		if(!forget) {
			PopulateHashtable(response, properties);
		}
		
		return ModelDriverStatus.Success;
	}
	
	public ModelDriverStatus Update(string modelName, string id, Hashtable properties) {
		modelName = GetModelName(modelName);
		
		string serverUrl = NetworkModelDriver.BaseUrl + modelName + NetworkModelDriver.PLURALIZER + "/" + id + NetworkModelDriver.XML_EXT;
		
		// With null properties the PUT carries no body. PopulateHashtable then gets a null table
		// and returns at once, so the response is dropped.
		string xmlToSubmit = (properties == null ? null : GenerateXML(modelName, properties));
		
		string response = GetServerResponse(serverUrl, NetworkModelDriver.PUT, xmlToSubmit);
		
		if(response == null) {
			return ModelDriverStatus.Error;
		}
		
		PopulateHashtable(response, properties);
		
		// A successful update reports Modified, not Success.
		return ModelDriverStatus.Modified;
	}
	
	public ModelDriverStatus Show(string modelName, string id, out Hashtable properties) {
		properties = new Hashtable();
		modelName = GetModelName(modelName);
		
		string serverUrl = NetworkModelDriver.BaseUrl + modelName + NetworkModelDriver.PLURALIZER + "/" + id + NetworkModelDriver.XML_EXT;
		serverUrl += QUERY_STRING_INITIALIZER + ConstructGetQueryString(null, NetworkModelDriver.SecretKey, NetworkModelDriver.PublicKey);
		
		string response = GetServerResponse(serverUrl, NetworkModelDriver.GET);
		if(response == null) {
			return ModelDriverStatus.Error;
		}
		
		PopulateHashtable(response, properties);
		return ModelDriverStatus.Success;
	}
	
	
	//takes a response from the service and fills a given array list with all hashtables within
	
	private static void PopulateArrayList(string response, ArrayList arrayList) {
		if(arrayList == null || string.IsNullOrEmpty(response)) { //an Accepted or NoContent answer has no body
			return;
		}
		
		XmlTextReader reader = new XmlTextReader(new StringReader(response));
		string rootModelName = null;
		string multipleModelName = null;
		Hashtable properties = null;
		
		bool doReadAgain = false;
		// The helper returns with the reader on the record's end tag. Skipping Read for one pass
		// lets the EndElement case below see that tag and push the finished record.
		while(doReadAgain || reader.Read()) {
			doReadAgain = false;
			switch(reader.NodeType) {
			case XmlNodeType.Element:
				
				//the first element is the root of the response
				if(rootModelName == null) {
					rootModelName = DashToUnderScore(reader.Name);
					
				//the second element is the pluralized model name, it is just an array holder
				} else if(multipleModelName == null) {
					multipleModelName = DashToUnderScore(reader.Name);
					
					//an empty object has no end tag, so it is pushed to the array list here
					if(reader.IsEmptyElement) {
						arrayList.Add(properties);
						multipleModelName = null;
					}
					
				//the third, is the opening tag of an individual server object whose properties are packed into
				//a hashtable in the level below
				} else {
					properties = new Hashtable();
					PopulateSingleLevelHashtable(reader, properties);
					
					doReadAgain = true;
				}
				
				break;
			case XmlNodeType.Text:
				// Text directly under the root or the array holder is not expected.
				throw new Exception("TEXT FOUND OUTSIDE OF ROOT NODE");
			case XmlNodeType.EndElement:
				
				//end of the object, push to the array list
				if(multipleModelName != null) {
					arrayList.Add(properties);
					properties = null;
					multipleModelName = null;
				
				//end of the root, this signifies the end of the response, exit
				} else if(rootModelName != null) {
					rootModelName = null;
				}
				break;
			}
		}
	}
	
	//takes a response from the service and fills a given hashtable with the properties of its root element
	private static void PopulateHashtable(string response, Hashtable properties) {
		
		if(string.IsNullOrEmpty(response) || properties == null) { //an Accepted or NoContent answer has no body
			return;
		}
		
		XmlTextReader reader = new XmlTextReader(new StringReader(response));
		string rootModelname = null;

		while(reader.Read()) {

			switch(reader.NodeType) {
			case XmlNodeType.Element:
				// Every element after the root is read into the same hashtable. The helper returns
				// on the root's end tag, and the next Read moves past it.
				if(rootModelname != null) {
					PopulateSingleLevelHashtable(reader, properties);
				} else {
					rootModelname = DashToUnderScore(reader.Name);	
				}
				break;
			case XmlNodeType.Text:
				throw new Exception("TEXT FOUND OUTSIDE OF ROOT NODE");
			case XmlNodeType.EndElement:
				rootModelname = null;
				break;
			}
		}
	}
	
	//takes a properly initialized xml text reader
	//sets is curernt position on an element or attribute
	
	private static void PopulateSingleLevelHashtable(XmlTextReader reader, Hashtable properties) {
		
		if(reader == null || properties == null) {
			return;
		}
		
		string parentKey = null;
		
		do {
			switch(reader.NodeType) {
			case XmlNodeType.Element:
				if(parentKey != null) {
					Hashtable childHashtable = new Hashtable();
					properties[parentKey] = childHashtable;
					PopulateSingleLevelHashtable(reader, childHashtable);
					parentKey = null; //the child has read the parent's end tag
				} else if(!reader.IsEmptyElement) { //an empty element has no end tag and no value
					parentKey = DashToUnderScore(reader.Name);
				}
				break;
			case XmlNodeType.Text:
				if(parentKey != null) {
					properties[parentKey] = reader.Value;
				} else {
					throw new Exception ("THERE IS UNHANDLED TEXT UP IN HERE");
				}
				break;
			case XmlNodeType.EndElement:
				// An end tag with no open key belongs to the enclosing element. Returning leaves
				// the reader on that tag for the caller.
				if(parentKey == null){return;} //this means we are in a child and need to exit
				parentKey = null;
				break;
			}
		} while (reader.Read());
		
		// Running out of input here means an element was never closed.
		throw new Exception("FOUND END OF XML IN NESTED FUNCTION");
	}
	
	private static Encoding Encoding {
		get {
			if(utf8 == null) {
				utf8 = new UTF8Encoding();
			}
			return utf8;
		}
	}
	
	//simple get request for the server, no url query parameters provided, not even the signature encodings
	private static string GetServerResponse(string url, string method) {
		byte[] byteArray = null;
		return GetServerResponse(url, method, byteArray);
	}
	
	//allows for supplying a string that needs to be passed through on a post/put	
	private static string GetServerResponse(string url, string method, string data) {
		
		byte[] byteArray = null;
		if(data != null) {
			byteArray = Encoding.GetBytes(data);
		}
		return GetServerResponse(url, method, byteArray);
	}
	
	//allows for supplying a an array of bytes that needs to be passed through on a post/put	
	private static string GetServerResponse(string url, string method, byte[] byteArray) {
		return GetServerResponse(url, method, byteArray, XML_CONTENT_TYPE);
	}
	
	private static string GetServerResponse(string url, string method, byte[] byteArray, string contentType) {
		
		// PUT and POST are signed over their body here. GET URLs must already carry their signed
		// query string, as All and Show append it.
		if(method == NetworkModelDriver.PUT || method == NetworkModelDriver.POST) {
			string dataQueryString = ConstructDataQueryString(byteArray, NetworkModelDriver.SecretKey, NetworkModelDriver.PublicKey);
			url += NetworkModelDriver.QUERY_STRING_INITIALIZER + dataQueryString;
		}
		
		Util.Debug_Log("Connecting to " + url);
		
		HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
		
		if(webRequest == null)
		{
		    throw new System.NullReferenceException("webRequest is not a http request");
		}
		
		//set connection timeout to default value
		if(method == NetworkModelDriver.GET) {
			// Only GET gets this timeout. PUT and POST keep the HttpWebRequest default.
			webRequest.Timeout = TimeoutDuration;
		}
		

		// Set the Method property of the request.
		webRequest.Method = method;
		// Set cookie container to maintain cookies
		webRequest.CookieContainer = new CookieContainer();
		// Set the User Agent String
		webRequest.UserAgent = UserAgent;
		
		if(byteArray != null) {
			if(method == NetworkModelDriver.POST || method == NetworkModelDriver.PUT) {
				
				bool success = false;
				
				// Set the ContentLength property of the post, using the length of the data.
				webRequest.ContentLength = byteArray.Length;
				webRequest.ContentType = contentType;
				try {
					using (Stream stream = webRequest.GetRequestStream()) {
						stream.Write(byteArray, 0, byteArray.Length);
						stream.Close();
						success = true;
					}
				}catch(Exception e) {
					Util.Always_Log("Server could not accept data:\n" + e.Message);
				}
				
				// If writing the body failed, nothing is read back, and the null makes the caller
				// report Error.
				if(!success) {
					return null;
				}
			} else {
				// A body on a non-write method is not sent.
				webRequest.ContentType = TEXT_CONTENT_TYPE;
				webRequest.ContentLength = 0;
			}
		} else {
			webRequest.ContentType = TEXT_CONTENT_TYPE;
			webRequest.ContentLength = 0;
		}
		
		HttpWebResponse httpWebResponse;
		try {
			httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
		} catch(Exception e) 
		{
			Util.Always_Log("Server not available:\n" + e.Message);
			return null;
		}
		using (httpWebResponse) {
			switch(httpWebResponse.StatusCode) {
			// These return "" rather than null, so callers report success. The Populate methods
			// return early on an empty body.
			case HttpStatusCode.Accepted:
			case HttpStatusCode.NoContent:
				return "";
			case HttpStatusCode.OK:
			case HttpStatusCode.Created:
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
				string responseOutput = streamReader.ReadToEnd();

				httpWebResponse.Close();
				streamReader.Close();
				Util.Debug_Log ("\n" + responseOutput + "\n");
				return responseOutput;
			// A status that reaches here without GetResponse throwing yields null, which callers
			// map to Error.
			default:
				Util.Debug_Log("COMMUNICATION FAILURE");
				return null;
			}
		}
	}
	
	
	//converts a set of properties into xml where the root element is the modelname
	private static string GenerateXML(string ModelName, Hashtable properties) {
		
		XmlDocument doc = new XmlDocument();
		XmlElement rootNode;
		// The root element is named after the unpluralized model name.
		rootNode = (XmlElement)doc.AppendChild(doc.CreateElement(ModelName));
		
		foreach(string key in properties.Keys) {
			if(properties[key] != null) {
				// Null values are left out. Keys become element names, so each key must be a valid
				// XML name.
				rootNode.AppendChild(doc.CreateElement(key)).InnerText = properties[key].ToString();
			}
		}
		
		return doc.OuterXml;
	}
	
	
	//signature method expects the body of the request to be included
	private static string ConstructDataQueryString(byte[] data, string secretKey, string publicKey) {
		string queryString = "";
		
		if(data == null) {
			// With no body, the signature covers the secret key alone.
			data = new byte[]{};
		}
		
		
		// If either key is null this returns an empty string, and the URL then ends with a bare
		// "?".
		if(secretKey != null  && publicKey != null) { //we are logged in and can do authenticated requests
			//merge the two arrays
			byte[] hashableBytes = new byte[data.Length + secretKey.Length];
			// Signs the body bytes followed by the secret key bytes. A body "<a/>" with secret S
			// hashes "<a/>S".
			data.CopyTo(hashableBytes, 0);
			byte[] secretKeyBytes = Encoding.GetBytes(secretKey);
			secretKeyBytes.CopyTo(hashableBytes, data.Length);
			
			string signature = CreateMd5String(hashableBytes);
			queryString = SIGNATURE_NAME + EQUALS + signature + AMPERSAND + PUBLIC_KEY_NAME + EQUALS + publicKey;
		}
		return queryString;
	}

	private static string ConstructGetQueryString(Hashtable parameters, string secretKey, string publicKey) {
		string queryString = "";
		
		if(parameters == null) {
			parameters = new Hashtable();
		}
		
		if(secretKey != null  && publicKey != null) { //we are logged in and can do authenticated requests
			
			ArrayList keyArrayList = new ArrayList();
			ArrayList valueArrayList = new ArrayList();
			
			foreach(DictionaryEntry property in parameters) {
				if(property.Value is string[]) {
					
					string[] values = property.Value as string[];
					if(values.Length > 0) {
						// For signing, array values are joined with no separator: ["x","y"] signs
						// as "xy". The query string sends them as key[]=x&key[]=y.
						string allValues = String.Join("", values);
						valueArrayList.Add(allValues);
						keyArrayList.Add(property.Key.ToString());
					}
					
				} else if(property.Value != null) {
					valueArrayList.Add(property.Value.ToString());
					keyArrayList.Add(property.Key.ToString());
				}
			}
			
			//add the public key because it must be accounted for by the secret key hash
			valueArrayList.Add(publicKey);
			keyArrayList.Add(NetworkModelDriver.PUBLIC_KEY_NAME);
			
			//get a basic array out of the arraylists
			//and then sort them together
			string[] valueArray = (string[])valueArrayList.ToArray(typeof(string));
			string[] keyArray = (string[])keyArrayList.ToArray(typeof(string));
			// Keys are sorted and their values reordered with them, so the signed string does not
			// depend on Hashtable order. For example, {b:"2", a:"1"} with public key K and secret
			// S hashes "a1app_keyKb2S".
			Array.Sort(keyArray, valueArray);
			
			//concat the parameters into a big string to feed to the hasher
			StringBuilder hashableStringBuilder = new StringBuilder();
			for(int i = 0; i < keyArray.Length; i++) {
				hashableStringBuilder.Append(keyArray[i]);
				hashableStringBuilder.Append(valueArray[i]);
			}
			hashableStringBuilder.Append(secretKey);
			
			
			string signature = CreateMd5String(hashableStringBuilder.ToString());
		
			//generate it into a query string to pass on get and query stuffs

			StringBuilder queryBuilder = new StringBuilder();
			// This loop follows Hashtable order, not the sorted order used for the signature. Only
			// the signature input is sorted.
			foreach(DictionaryEntry property in parameters) {
				
				if(property.Value is string[]) {
					string[] values = property.Value as string[];
					if(values.Length > 0) {
						foreach(string value in values) {
							// Only values are escaped here. Keys and the public key go into the
							// URL as they are.
							queryBuilder.Append(property.Key.ToString());
							queryBuilder.Append(NetworkModelDriver.ARRAY_ENTRY_EQUALS);
							queryBuilder.Append(Uri.EscapeDataString(value));
							queryBuilder.Append(NetworkModelDriver.AMPERSAND);
						}
					}
				} else if(property.Value != null) {
					queryBuilder.Append(property.Key.ToString());
					queryBuilder.Append(NetworkModelDriver.EQUALS);
					queryBuilder.Append(Uri.EscapeDataString(property.Value.ToString()));
					queryBuilder.Append(NetworkModelDriver.AMPERSAND);
				}
			}
			
			//tag the public key and the signature onto the end
			queryBuilder.Append(NetworkModelDriver.PUBLIC_KEY_NAME);
			queryBuilder.Append(NetworkModelDriver.EQUALS);
			queryBuilder.Append(publicKey);
			queryBuilder.Append(NetworkModelDriver.AMPERSAND);
			queryBuilder.Append(NetworkModelDriver.SIGNATURE_NAME);
			queryBuilder.Append(NetworkModelDriver.EQUALS);
			queryBuilder.Append(signature);
			
			queryString = queryBuilder.ToString();
		}
		
		return queryString;
		
	}
	
	private static string CreateMd5String(string hashableString) {
		return CreateMd5String(Encoding.GetBytes(hashableString));
	}
	
	
	private static string CreateMd5String(byte[] hashableBytes) {
		
		MD5 hasher = MD5.Create();
		byte[] hash = hasher.ComputeHash(hashableBytes);
		// Lowercase hex with no dashes, 32 characters for the 16-byte hash.
		return BitConverter.ToString(hash).Replace("-", "").ToLower();
		

	}
	
	private static string DashToUnderScore(string dashedString) {
		// XML names such as "created-at" become hashtable keys like "created_at".
		return dashedString.Replace("-","_");
	}
}
