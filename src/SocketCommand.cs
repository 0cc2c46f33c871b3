/*
 * Unpacks a notification whose body is a KeyValuePair of an int key and a ByteBuffer, and hands
 * both to the Network OnSocket call. A null body is ignored.
 */
using UnityEngine;
using SimpleFramework;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using System.Collections.Generic;

//将数据分配到相应的view
//notice下的specialize 模块具体方法实现
public class SocketCommand : SimpleCommand {
    public override void Execute(INotification notification) {
        object message = notification.Body;
        if (message == null) return;
        KeyValuePair<int, ByteBuffer> op = (KeyValuePair<int, ByteBuffer>)message;
        Util.CallMethod("Network", "OnSocket", op.Key, op.Value);
    }
}
