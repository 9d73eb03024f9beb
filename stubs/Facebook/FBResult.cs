// Stand-in for the old Facebook SDK's result and callback (Facebook SDK 6): the text of a dialog's or request's answer, or its error.

/// <summary>The answer to a Facebook request: Text is its JSON, Error is set when it failed.</summary>
public class FBResult
{
	readonly string text;
	readonly string error;

	internal FBResult(string text, string error)
	{
		this.text = text;
		this.error = error;
	}

	public string Text
	{
		get { return text; }
	}

	public string Error
	{
		get { return error; }
	}
}

public delegate void FacebookDelegate(FBResult result);
