using System.Collections;

/// <summary>
/// Describes the contract for performing CRUD opertaions on a model. Once a Model Driver is obtained for a specific model class, the owning controller can dispatch requests to it.
/// May be synchronous or asynchronous. It is up to the caller to determine the Synchronicity of the method via a call to: IsAsynchronous()
/// </summary>
public interface IModelDriver
{
     /// <summary>
     /// Indicates whether this Model Driver implemetation is asynchronous. Since this information is not apparent from the perspective of the caller, it is advised that the method is checked
     /// and the caller implemented in accordance with the returned Synchoronicity.
     /// </summary>
     /// <returns>true if this driver is asynchronous</returns>
     bool IsAsynchronous();

     /// <summary>
     /// Creates or sets a value for each attribute with the aid of the properties, builds the relations between modelsthat are sent through, saves the models to the database if the
     /// forget flag is set to true.
     /// </summary>
     /// <param name="modelName">Name of the parent model all reuested data will be returned as associated data within this model.</param>
     /// <param name="forget">Persist to database</param>
     /// <param name="result">Data conatiner containing requested model(s)</param>
     /// <returns>status code indicating status of request</returns>
     ModelDriverStatus Create(string modelName, bool forget, Hashtable result);

     /// <summary>
     /// Find the model by id, updates its atrributes and saves
     /// </summary>
     /// <param name="modelName">Name of the parent model all reuested data will be returned as associated data within this model.</param>
     /// <param name="id">id of the model being updated</param>
     /// <param name="result">Data conatiner containing requested model(s)</param>
     /// <returns>status code indicating status of request</returns>
     ModelDriverStatus Update(string modelName, string id, Hashtable result);

     /// <summary>
     /// Issues a query to retrieve the model specified by modelName and id.
     /// </summary>
     /// <param name="modelName">Name of the model that will be saved.</param>
     /// <param name="id">id of the model to be retrieved</param>
     /// <param name="result">Data conatiner returned containing requested model(s)</param>
     /// <returns>status code indicating status of request</returns>
     ModelDriverStatus Show(string modelName, string id, out Hashtable result);

     /// <summary>
     /// Issues a query to retrieve the all the models within the specified model, whose name is also returned with the request.
     /// </summary>
     /// <param name="modelName">Name of the model that will be returned in the dictionary</param>
     /// <param name="result">Data conatiner returned containing requested model(s)</param>
     /// <returns>status code indicating status of request</returns>
     ModelDriverStatus All(string modelName, out ArrayList result);

     /// <summary>
     /// Issues a query to retrieve the all the models within the specified model, whose name is also returned with the request. T
     /// he models returned are conditioned by the where argument. If there are no models that match the criteria specified by the condition 
     /// then all the models are returned. 
     /// </summary>
     /// <param name="modelName">Name of the model that will be returned in the dictionary</param>
     /// <param name="result">Data conatiner returned containing requested model(s)</param>
     /// <returns>status code indicating status of request</returns>
     ModelDriverStatus All(string modelName, object condition, out ArrayList result);

}
