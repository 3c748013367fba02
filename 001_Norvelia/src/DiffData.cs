/// <summary>
/// Wraps an int array with its length and a flag array two entries longer.
/// </summary>
internal class DiffData
{
	internal int Length;
	internal int[] data;
	internal bool[] modified;

	internal DiffData(int[] initData)
	{
		data = initData;
		Length = initData.Length;
		modified = new bool[Length + 2];
	}
}
