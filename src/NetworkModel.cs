/// <summary>
/// Model saved through a NetworkModelDriver, which is created on the first Driver access and then
/// reused.
/// </summary>
public class NetworkModel : Model
{
	NetworkModelDriver driver = null;
	
	public NetworkModel() : base()
	{}
	
	public override IModelDriver Driver
	{
		get
		{
			if(driver == null)
			{
				driver = new NetworkModelDriver();
			}
			return(driver);
		}
	}
}
