// Define the callbacks you'd like to receive for each type of prompt
public interface IAlertViewListener  {
	/// <summary>
	/// Both callbacks take a string, unlike AndroidExtras' parameterless handlers.
	/// </summary>
	void onAlertButtonClicked(string s);
	void onAlertNegativeButtonClicked(string s);
}
