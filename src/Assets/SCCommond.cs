/*
 * Declares the incoming reply messages: every reply shares the four indexed fields of Response,
 * and the subclasses add nothing, so they differ only in type.
 */
using MsgPack.Serialization;
using System.Security.Cryptography;

/// <summary>
/// proto-gen自动生成，请勿修改
/// </summary>
namespace Assets
{
	public abstract class Response
	{
		protected Response() {}
	
		[MessagePackMemberAttribute(0)]
		public string action { get; set; }
		
		[MessagePackMemberAttribute(1)]
		public int msgcode { get; set; }
		
		[MessagePackMemberAttribute(2)]
		public string msg { get; set; }
		
		[MessagePackMemberAttribute(3)]
		public string json { get; set; }
	}
	
	public class LoginRP : Response
	{
	}
	
	public class CreatePlayerRP : Response
	{
	}
	
	public class MessageRP : Response
	{
	}
	
}
