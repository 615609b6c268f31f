/// <summary>
/// Marks a method as a callback for native code; the type argument is not stored.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
	public MonoPInvokeCallbackAttribute(System.Type type) {
	}
}
