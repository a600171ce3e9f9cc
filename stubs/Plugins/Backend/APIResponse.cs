// Stand-in for the game backend's client (APIResponse): the answer to one call of NinjumpDashAPIClient.
using System.Collections.Generic;

public class APIResponse
{
	public bool IsError { get; private set; }
	public string Message { get; private set; }
	public IDictionary<string, object> Result { get; private set; }

	APIResponse(bool isError, string message, IDictionary<string, object> result)
	{
		IsError = isError;
		Message = message;
		Result = result;
	}

	public bool IsResultValid
	{
		get { return Result != null; }
	}

	/// <summary>A field of the result; null when missing.</summary>
	public object this[string key]
	{
		get { return Result != null && Result.ContainsKey(key) ? Result[key] : null; }
	}

	/// <summary>A result; its message is also the result's "msg" field.</summary>
	internal static APIResponse Ok(IDictionary<string, object> result)
	{
		if (!result.ContainsKey(Schema.APIResponse.ResultFields.Message))
			result[Schema.APIResponse.ResultFields.Message] = string.Empty;
		return new APIResponse(false, (string)result[Schema.APIResponse.ResultFields.Message], result);
	}

	internal static APIResponse Error(string message)
	{
		return new APIResponse(true, message, null);
	}
}
