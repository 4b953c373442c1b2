/// <summary>
/// Controllers: are responsible for maintaining the behaviour of the system. They insure that the User Interface is syncrhronized with the underlying business logic. They are also responsible
/// for maintaining the proper life cycle of both the Model Drivers and User Interface elements as well as holding common data.
/// </summary>
public interface IController
{
     void Startup();
     void Refresh();
     void Shutdown();
}
