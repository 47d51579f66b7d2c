using System;
using UnityEngine;
using WebSocketSharp;

/**
 * Simple interface to wrap-up websocket and make it operates as standard-server connection.
 *
 * Note:
 *   NOT THREAD SAFE.
 * */
public class ZWebSocketClient
{
    public bool IsConnected
    {
        get { return client != null && client.ReadyState == WebSocketState.Open; }
    }

    public ZWebSocketClient(Action connectCallback, Action<CloseEventArgs> disconnectCallback, Action<byte[]> receiveCallback, Action<ErrorEventArgs> errorCallback)
    {
        _connectCallback = connectCallback;
        _disconnectCallback = disconnectCallback;
        _receiveCallback = receiveCallback;
        _errorCallback = errorCallback;
    }

    /* Start a new websocket client to a specific address. If there's an existing socket, just close it first.
     */
    public void Connect(string address, string host = "")
    {
        // just close current connect first
        Close();

        string strUrl = string.Format("ws://{0}", address);
        client = new WebSocket(strUrl);
        // websocket-sharp takes the handshake's Host from the address, so host is not used.

        // ConnectAsync returns at once. These handlers run later on websocket-sharp's own threads,
        // not Unity's main thread.
        client.OnOpen += (sender, e) =>
        {
            _connectCallback();
        };

        client.OnMessage += (sender, message) =>
        {
            _receiveCallback(message.RawData);
        };

        client.OnClose += (sender, e) =>
        {
            // A socket that a later Connect replaced reports nothing and leaves the new one alone.
            if (sender != client) return;
            // The client is dropped before reporting, so IsConnected is false inside the
            // disconnect callback and a reconnect from there builds a fresh socket.
            Close();
            _disconnectCallback(e);
        };

        client.OnError += (sender, e) =>
        {
            _errorCallback(e);
        };
        
        client.ConnectAsync();
    }

    /* Close current websocket if any.
     */
    public void Close()
    {
        if (client != null)
        {
            if (client.ReadyState == WebSocketState.Open || client.ReadyState == WebSocketState.Connecting)
            {
                client.Close();
            }
            client = null;
        }
    }

    /* Close the connection if any, but keep the socket object.
     */
    public void DebugClose()
    {
        // Closing raises OnClose, whose handler calls Close() and then clears client after all.
        if (client != null && client.ReadyState == WebSocketState.Open)
        {
            client.Close();
        }
    }

    /*
     * Not thread safe!
     */
    public void SendMessage(byte[] data)
    {
        // Failures are only logged; the caller gets no signal that data was not sent.
        try
        {
            if (!IsConnected)
            {
                Debug.Log("ZWebSocketClient.SendMessage: client has not connected to server! Ignore...");
                return;
            }

            client.Send(data);
        }
        catch (Exception e)
        {
            Debug.Log("ZWebSocketClient.SendMessage: exception " + e);
        }
    }

    //
    // private data
    // 
    private WebSocket client;

    private Action _connectCallback;
    private Action<CloseEventArgs> _disconnectCallback;
    private Action<byte[]> _receiveCallback;
    private Action<ErrorEventArgs> _errorCallback;
}
