using MsgPack;
using MsgPack.Serialization;
using System;
using System.Linq;
using UNet.Core;

namespace Assets
{
	/// <summary>
	/// Turn Each class to bytes data to send And received from cliented to do same things
	/// 将每个对象序列化为字节数组传输接收到的客户端做相同的动作。
	/// </summary>
	public static class SerializerHelper
	{
		static readonly SerializationContext Context;
		public static DebugDelegate Debug;
		static SerializerHelper()
		{
			Context = SerializationContext.Default;
			// Enums are packed as their numeric value rather than their name, so both sides must
			// agree on the numbers, not the member names.
			Context.EnumSerializationMethod = EnumSerializationMethod.ByUnderlyingValue;
		}




		/// <summary>
		/// 序列化当前对象为二进制数组
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		public static byte[] Serialize(this Request msg)
		{
			Type type = msg.GetType();
			MessagePackSerializer ser = Context.GetSerializer(type);
			return ser.PackSingleObject(msg);
		}


		/// <summary>
		/// 将收到的数据反序列化为新的对象实例
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static T Deserialize<T>(this byte[] data) where T : Response
		{
			T result;
			try
			{
				result = Context.GetSerializer<T>().UnpackSingleObject(data);
			}
			catch (Exception)
			{
				// Debug is invoked without a null check, so it must be assigned before any failed
				// unpack, or this line throws in place of the original error.
				Debug(string.Format("deserializing {0} error", typeof(T).Name));
				// Rethrown after logging so the caller still sees the unpack failure.
				throw;
			}
			return result;
		}
	}
}
