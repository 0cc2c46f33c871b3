namespace SimpleFramework {
    /// <summary>
    /// A socket message body, handed to Lua's Network.OnSocket.
    /// </summary>
    public class ByteBuffer {
    }
}
