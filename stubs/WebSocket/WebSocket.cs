// Stand-in for the Unity WebSocket wrapper: a binary WebSocket client handing on to
// System.Net.WebSockets.ClientWebSocket, polled from coroutines, with only the members this
// project calls.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

public class WebSocket : IDisposable
{
    private readonly Uri _url;
    private readonly ClientWebSocket _socket = new ClientWebSocket();
    private readonly ConcurrentQueue<byte[]> _received = new ConcurrentQueue<byte[]>();
    private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
    private volatile bool _closing;

    public WebSocket(Uri url)
    {
        _url = url;
    }

    public string Error { get; private set; }

    public IEnumerator Connect()
    {
        Task task = _socket.ConnectAsync(_url, _cancel.Token);
        while (!task.IsCompleted) yield return null;

        if (task.Status != TaskStatus.RanToCompletion) Error = task.Exception?.GetBaseException().Message ?? "Connect cancelled";
        else _ = Task.Run(ReceiveLoop);
    }

    private async Task ReceiveLoop()
    {
        var buffer = new byte[8192];
        var frame = new MemoryStream();
        try
        {
            while (true)
            {
                WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    if (!_closing) Error = "Closed by the server";
                    return;
                }

                frame.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    _received.Enqueue(frame.ToArray());
                    frame.SetLength(0);
                }
            }
        }
        catch (Exception e)
        {
            if (!_closing) Error = e.Message;
        }
    }

    public byte[] Recv()
    {
        return _received.TryDequeue(out byte[] data) ? data : null;
    }

    public void Send(byte[] data)
    {
        try
        {
            _socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, _cancel.Token).Wait();
        }
        catch (Exception e)
        {
            Error = e.GetBaseException().Message;
        }
    }

    public void Close()
    {
        if (_closing) return;
        _closing = true;
        try
        {
            if (_socket.State == WebSocketState.Open || _socket.State == WebSocketState.CloseReceived)
                _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
        }
        catch (Exception)
        {
        }

        _cancel.Cancel();
    }

    public void Dispose()
    {
        Close();
        _socket.Dispose();
    }
}
