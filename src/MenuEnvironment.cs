/// <summary>
/// Reports a fixed runtime environment: the establish step always sets PRODUCTION, so
/// CurrentEnvironment reports production, and CurrentServer returns the production server string
/// whatever the environment. The environment is set once, lazily, the first time CurrentEnvironment
/// is read or EstablishCurrentEnvironment runs; IsProduction reads the field directly and relies on
/// its PRODUCTION initializer. The version constants and key accessors return fixed strings.
/// </summary>
public static class MenuEnvironment{
    public enum ENVIRONMENT{DEVELOPMENT=0, TESTING=1, PRODUCTION=2}
 
	private const string environmentFileName  = "ENVIRONMENT";
	private const string environmentDEVELOPMENT = "DEVELOPMENT";
	private const string environmentTESTING = "TESTING";
	private const string environmentPRODUCTION = "PRODUCTION";
	
	public const string DataVersion = "1.0";
    public const string GameVersion ="1.0.4";
	
	private const string serverMarker  = "server:";
	
	private const string testingServer  = "http://staging.example/";
	private const string productionServer  = "http://production.example/"; 
	private static string developmentServer = "http://development.example/";
	
	private static bool environmentEstablished;
	private static ENVIRONMENT currentEnvironment=ENVIRONMENT.PRODUCTION;

	public static ENVIRONMENT CurrentEnvironment{
		get{
			if(environmentEstablished==false){
				EstablishCurrentEnvironment();
			}

			return currentEnvironment;
		}
	}
	
	public static bool IsProduction{
		get{
			return currentEnvironment==ENVIRONMENT.PRODUCTION;
		}
	}

	
	public static void EstablishCurrentEnvironment(){
		if(environmentEstablished==false){
				currentEnvironment=ENVIRONMENT.PRODUCTION;
			
			environmentEstablished=true;
		}
	}
	
	
	public static string CurrentServer{
		get{
			return productionServer;
		}
	}
	
	public static string CurrentPublicKey{
		get{
			return "YOUR_PUBLIC_KEY";
		}
	}
	
	public static string CurrentSecretKey{
		get{
			return "YOUR_SECRET_KEY";
		}
	}
	
	
}
