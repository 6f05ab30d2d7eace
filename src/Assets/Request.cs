/*
 * Base for outgoing messages: it keeps the numeric message code and sends the object as a framed
 * MessagePack body through UNetClient.
 */
using System;
using System.Linq;
using MsgPack.Serialization;
using UnityEngine;
using Assets;
using UnityEngine.UI;
using Object = System.Object;


namespace Assets{
	public class Request{
        
		public ushort _code;
		
		public Request(MsgCode code){
			_code= (ushort)code;
		}
		
		public void Send(){
			var b = SerializerHelper.Serialize(this);
			// The frame is length, then code, then body; the length counts the body plus two for
			// the code.
			var bb=UNet.Core.Extension.IntToByteArray(b.Length+2).Concat(UNet.Core.Extension.ShortToByteArray((short)this._code)).Concat(b).ToArray();//注意顺序
			UNet.Core.UNetClient.Send(bb);
		}
	}
}
