/*
 * Defines an internal class whose only member is an empty constructor.
 */
using DmDotNetCS;

class DataTypeMapper
{
	public DataTypeMapper()
	{
	}
}
