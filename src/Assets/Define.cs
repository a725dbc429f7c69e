/*
 * Declares game-wide enumerations for audio, play mode, game and stage state, combos, music tracks
 * and sound effects, and the byte codes of the client-server protocol. Request and reply codes for
 * the same message share a value, and error codes are listed separately.
 */
using UnityEngine;

public enum AudioMode {OFF=0,ON}
public enum PlayMode {Stage=0,VsAI}
public enum GameStatus {Map=0,Connect,Play}
public enum StageStatus {Clear,Now,Wait}
public enum ComboMode {Double=0,Triple,Quadra,Penta,God}
public enum BGMID {
	TitleStory=0,
	TitleLogin,
	MainMap1,
	MainMap2,
	PlayMusic,
	PlayMusic2,
	PlayMusic3,
	PlayMusic4,
	GameWin,
	GameLose
}
public enum SoundID{//~combo5:最後一個連線要對應的到combo+3 ~GOD:SOUND=12
	MouseHover=0,MouseClick,
	GameSelect,
	GameSelectCancel,
	GameRemove,
	GameExplosion,
	GameEndBoom,
	GameUndo,
	Combo2, Combo3, Combo4, Combo5, ComboGod
}
//通訊碼
internal static class CMD {
	//=================來回訊息
	public const byte C2S_MARK=0xB5,S2C_MARK=0x5B,VERSION=1;

	/// <summary>
	/// Three login request codes, 0x20 to 0x22, are defined, but only one S2C_LOGIN reply code
	/// shares their range.
	/// </summary>
	public const byte C2S_LOGIN=0x20;
	public const byte C2S_LOGIN_MI=0x21;
	public const byte C2S_LOGIN_MIRENOR=0x22;

	
	public const byte C2S_LOAD=0x30;
	
	/// <summary>
	/// No S2C constant shares the value of C2S_PING.
	/// </summary>
	public const byte C2S_PING=0x0B;
	
	public const byte C2S_STAGE=0x40;
	public const byte C2S_STAGE_RESULT=0x41;
	public const byte C2S_STAGE_UNDO=0x42;
	public const byte C2S_VS=0x50;
	public const byte C2S_VS_RESULT=0x51;
	
	public const byte C2S_CHART_TOP=0x60;
	public const byte C2S_CHART_PERCENT=0x61;

	public const byte C2S_STAGE_REC=0x45;

	public const byte C2S_PLAYER_DATA=0x76;



	/// <summary>
	/// There are two payment request codes, but S2C_PAYMENT is the only payment reply code.
	/// </summary>
	public const byte C2S_PAYMENT_MI=0x80;
	public const byte C2S_PAYMENT_MIRENOR=0x81;

	public const byte C2S_ACTIVITY=0x90;
	//Server_client

	public const byte S2C_ERROR	      =0xA;
	/// <summary>
	/// S2C_NULL is zero, a value no other code in this class uses.
	/// </summary>
	public const byte S2C_NULL   = 0x0;
	public const byte S2C_LOGIN  = 0x20;
	public const byte S2C_LOAD   = 0x30;
	
	public const byte S2C_STAGE   = 0x40;
	public const byte S2C_STAGE_RESULT   = 0x41;
	public const byte S2C_STAGE_UNDO   = 0x42;

	public const byte S2C_STAGE_REC   = 0x45;
	public const byte S2C_VS =0x50;
	public const byte S2C_VS_RESULT =0x51;
	
	public const byte S2C_CHART_TOP   = 0x60;
	public const byte S2C_CHART_PERCENT= 0x61;


	public const byte S2C_PLAYER_DATA=0x76;
	
	public const byte S2C_PAYMENT     =0x80;

	public const byte S2C_ACTIVITY     =0x90;

	//err

	//基本                                      
	public const byte ERR_VERSION    =0xA;     //版本錯誤
	/// <summary>
	/// Error values overlap message values: ERR_VERSION equals S2C_ERROR, ERR_ENERGY equals
	/// S2C_LOGIN and ERR_PAYMENT equals S2C_PAYMENT, so a byte's meaning depends on where it is
	/// read.
	/// </summary>
	public const byte ERR_SQL        =0x10;    //資料庫錯誤
	public const byte ERR_DATA       =0x11;     //資料錯誤
	public const byte ERR_CHECK      =0x12;     //封包驗證錯誤
	
	public const byte ERR_LOGIN      =0x13;     //登入錯誤
	public const byte ERR_ENERGY	 =0x20;     //體力錯誤
	public const byte ERR_DIAMOND	 =0x21;     //鑽石錯誤
	public const byte ERR_LOGIN_CLOSE=0x30;    //關閉遊戲
	public const byte ERR_STAGE_CLOSE=0x31;    //關閉遊戲


	public const byte ERR_FRIEND     =0x70;     //好友錯誤

	public const byte ERR_PAYMENT    =0x80;    //金錢錯誤
}
