/*
 * Defines the client's outgoing request messages; each constructor hands its MsgCode to Request so
 * Send can put that code in the frame header, and the MessagePackMember indexes fix each
 * property's slot in the serialized body.
 */
using MsgPack.Serialization;
using System.Security.Cryptography;

/// <summary>
/// proto-gen自动生成，请勿修改
/// </summary>
namespace Assets
{
	public class LoginRQ : Request
	{
		public LoginRQ() : base(MsgCode.LOGIN_RQ){}
		
		[MessagePackMemberAttribute(0)]
		public string action { get; set; }
		
		[MessagePackMemberAttribute(1)]
		public string username { get; set; }
		
		[MessagePackMemberAttribute(2)]
		public string Device { get; set; }
		
		[MessagePackMemberAttribute(3)]
		public string password { get; set; }
	}
	
	public class BaseRQ : Request
	{
		public BaseRQ() : base(MsgCode.BASE_RQ){}
		
		[MessagePackMemberAttribute(0)]
		public string action { get; set; }
		
		[MessagePackMemberAttribute(1)]
		public ushort rpcode { get; set; }
		
		[MessagePackMemberAttribute(2)]
		public string json { get; set; }
	}
	
}
