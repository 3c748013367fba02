/*
 * Turns a TSource into protobuf bytes and back, building a new MnMSerializer type model on every
 * call.
 */
using System.IO;
using ProtoBuf.Meta;

public class OpSerializer<TSource>
{
	public OpSerializer()
	{
	}

	public static byte[] Serialize(TSource input)
	{
		TypeModel model = new MnMSerializer();
		using (var ms = new MemoryStream())
		{
			model.Serialize(ms, input);
			return ms.ToArray();
		}
	}

	public static TSource Deserialize(byte[] input)
	{
		TypeModel model = new MnMSerializer();
		using (var ms = new MemoryStream(input))
		{
			// A null existing value makes the model build a new TSource.
			return (TSource)model.Deserialize(ms, null, typeof(TSource));
		}

	}
		
}
