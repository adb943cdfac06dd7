using SimpleJSON;

/// <summary>
/// Server answer: error is null on success.
/// </summary>
public delegate void OnResponse(JSONNode response, string error);
