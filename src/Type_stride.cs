/// <summary>
/// Sensor types as strideType numbers them (PlayerPrefs "strideType", SettingsScript,
/// ANT_Search: "0 Stride manual 1 Band 2 MI2 3 Garmin"). Track3rd is the third-party tracker,
/// the Garmin watch, type 3.
/// </summary>
public enum Type_stride
{
	Track3rd = 3
}
