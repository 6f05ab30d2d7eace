/*
 * Gives each message and connection event a fixed integer code; every number is set explicitly, so
 * member order does not matter.
 */
namespace Assets
{
	public enum MsgCode
	{
		CONNECT_SUCCESS = 402,
		CONNECT_FAILED = 403,
		SEND_FAILED = 404,
		REV_FAILED = 405,
//系统
		SYSPUSH_RQ = 109,
		SYSPUSH_RP = 110,
		LOGIN_RQ = 201,
		LOGIN_RP = 202,
		BASE_RQ = 203,
		MESSAGE_RP = 204,
		CONFIG_RQ = 205,
		ATTACT_RQ = 207,
		ATTACT_RP = 208,
		FORCE_RQ = 209,
		FORCE_RP = 210,
		ORG_RQ = 211,
		ORG_RP = 212,
//战斗		
		CREATE_PLAYER_RP = 1000,
		GET_MEMBER_RP = 1002,
		FORMATION_RP = 1004,
	}
}
