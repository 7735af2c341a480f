// Stand-in for the product's hidden string table, which is not part of this source. It decodes
// nothing and holds no text of the product: each lookup gives "#" and the position it was asked
// for, so the callers' string.Format, ToString(format) and Replace calls run, and Decode hands its
// argument back unchanged.
namespace StringTable
{
	internal static class TextLookup
	{
		internal static string GetString(int position)
		{
			return "#" + position;
		}

		internal static string eBS7ZNxD5(int position)
		{
			return "#" + position;
		}

		internal static object Decode(object value)
		{
			return value;
		}
	}
}
