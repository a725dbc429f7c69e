/*
 * Wraps one blocking TCP socket: connecting waits up to three seconds, and a failed connect or
 * send closes the socket and clears socketReady.
 */
using System;
using System.Net.Sockets;

public class sock
{
	public bool socketReady = false;
	private Socket socket;

	public void setupSocket(string ip, int port)
	{
		closeSocket();
		socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
		try
		{
			socketReady = socket.ConnectAsync(ip, port).Wait(3000);
		}
		catch(Exception)
		{
		}
		if(!socketReady) closeSocket();
	}

	public void writeSocket(byte[] buf, int len)
	{
		if(!socketReady) return;
		try
		{
			socket.Send(buf, len, SocketFlags.None);
		}
		catch(Exception)
		{
			closeSocket();
		}
	}

	public int readSocket(byte[] buf, int offset, int len)
	{
		// Returns 0 without reading unless all len bytes have already arrived, so callers never
		// get part of a message.
		if(!socketReady || socket.Available < len) return 0;
		for(int n = 0 ; n < len ; ) n += socket.Receive(buf, offset + n, len - n, SocketFlags.None);
		return len;
	}

	private void closeSocket()
	{
		socketReady = false;
		if(socket != null) socket.Close();
		socket = null;
	}
}
