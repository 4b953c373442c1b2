 /// <summary>
 /// Indicates a status of the dispatch of a request to a Model Driver.
 /// </summary>
 public enum ModelDriverStatus {Success, 
 /// <summary>
/// A successful operation with a new model
/// </summary>
 Created,
 /// <summary>
/// Successful operation with pre-existing model
/// </summary>
 Saved, 
 /// <summary>
/// Sucessful operation which required modifications to model
/// </summary>
 Modified, 
 /// <summary>
/// Failed operation
/// </summary>
 Error
}
