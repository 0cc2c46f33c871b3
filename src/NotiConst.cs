/*
 * Holds notification name strings. The facade matches commands by these values, so each constant
 * must stay distinct. START_UP is the one that triggers startup.
 */
using UnityEngine;

/// <summary>
/// 各种模块可能会不断增加
/// 各种模块都要用到同一个namespace 这个namespace拥有所有功能的同一数据源
/// </summary>
public class NotiConst
{
	///<summary>
    /// 消息体
    /// </summary>
	public const string DISPATCH_MESSAGE = "DispatchMessage";

	public const string START_UP = "StartUp";
	
	 // 系列消息
    public const string UPDATE_MESSAGE = "UpdateMessage";
    public const string UPDATE_EXTRACT = "UpdateExtract";
    public const string UPDATE_DOWNLOAD = "UpdateDownload";
    public const string UPDATE_PROGRESS = "UpdateProgress";
}
