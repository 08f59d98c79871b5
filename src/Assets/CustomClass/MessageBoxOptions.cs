// Button indices of the MessageBox toggle group: Yes, No, and the single Ok button of a warning.
public enum MessageBoxOptions
{
	MessageBox_Yes = 0,
	MessageBox_No = 1,
	MessageBox_Cancel = 2
}
