/// <summary>
/// Numbers the int, float, bool and string value kinds 0 through 3.
/// </summary>
public enum UvalueType
{
	UVALUE_TYPE_INT = 0,
	UVALUE_TYPE_FLOAT = 1,
	UVALUE_TYPE_BOOL = 2,
	UVALUE_TYPE_STRING = 3,
}
