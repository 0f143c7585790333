/*
 * Talks to a hub over TCP port 60000, one blocking exchange per public call. Each call parses the
 * IP, opens a new socket, connects, sends a fixed command, waits for a reply and closes the
 * socket. Begin/End calls finish on callback threads, while the calling thread waits on three
 * ManualResetEvents for connect, send and receive. The callbacks set these events in their error
 * paths as well. ClientSockGetMode decodes the reply into _WifiHubMode and _wifimode. The three
 * set calls differ only in the last command byte and only wait for a reply. The events, _state and
 * _bytesRead are instance fields shared by every call, so an instance can run only one exchange at
 * a time.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Holds the socket and buffer for a single asynchronous receive. Each receive here is one call
/// with no loop, so at most the first BufferSize bytes of a reply are ever examined.
/// </summary>
public class StateObject
{
    // Client socket.
    public Socket workSocket = null;
    // Size of receive buffer.
    public const int BufferSize = 24;
    // Receive buffer.
    public byte[] buffer = new byte[BufferSize];
    // Received data string.
    public StringBuilder sb = new StringBuilder();
}

namespace WirelessAudio.Devices.HUBDevice
{
    internal class HubDeviceSocketClass
    {
        // The port number for the remote device.

        private const int port = 60000;

        // ManualResetEvent instances signal completion.
        private ManualResetEvent sendingDone = new ManualResetEvent(false);
        
        /// <summary>
        /// Public because HubDeviceViewModel waits on it after ClientSockGetMode returns. By then
        /// it is already set, so that wait returns at once.
        /// </summary>
        public ManualResetEvent receivingDone = new ManualResetEvent(false);
        private ManualResetEvent connectionDone = new ManualResetEvent(false);

        // The response from the remote device.
        private String response = String.Empty;

        string _ipaddress;
        int _bytesRead;
        /// <summary>
        /// The state of the receive in progress. Receive and SetReceive replace it, and
        /// ReceiveCallback reads it back, which is one reason only one exchange can run at a time.
        /// </summary>
        StateObject _state;

        /// <summary>
        /// Written only by ReceiveCallback. A reply byte other than 1, 2 or 3 leaves the previous
        /// value in place.
        /// </summary>
        public WifiHubMode _wifimode;
        public int _WifiHubMode;

        /// <summary>
        /// Reads the hub's current band. The steps are connect, a 500 ms pause, send, a 1000 ms
        /// pause, then a decoding receive.
        /// </summary>
        public void ClientSockGetMode(string ipaddr)
        {
            _ipaddress = ipaddr;
            Socket hubclient = null;
            try
            {


                // Establish the remote endpoint for the socket.

                IPAddress ipAddress = IPAddress.Parse(_ipaddress);


                IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

                // Create a TCP/IP socket.
                hubclient = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                // All three events are reset before starting, so a signal left over from an
                // earlier exchange cannot release these waits early.
                connectionDone.Reset();
                sendingDone.Reset();
                receivingDone.Reset();

                // Connect to the remote endpoint.
                hubclient.BeginConnect(remoteEP,
            new AsyncCallback(ConnectCallback), hubclient);
                // There is no timeout. ConnectCallback signals on failure too, and any exception
                // from the later steps ends up in the catch below.
                connectionDone.WaitOne();



                byte[] command = new byte[8];

                command[0] = 0x00;
                command[1] = 0x00;
                command[2] = 0x00;
                command[3] = 0x07;
                command[4] = 0x00;
                command[5] = 0x10;
                command[6] = 0x00;
                command[7] = 0x00;
                // The two pauses add 1.5 s to every read, on top of the network time.
                Thread.Sleep(500);
                Send(hubclient, command);
                
                sendingDone.WaitOne();
                Thread.Sleep(1000);
                

                // Receive uses ReceiveCallback, the only path that decodes the reply into
                // _wifimode.
                Receive(hubclient);
                receivingDone.WaitOne();
                Console.WriteLine("Response received : {0}", response);



                // Release the socket.
                hubclient.Shutdown(SocketShutdown.Both);
                hubclient.Close();
                hubclient.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // Signalling here lets the caller's later wait on receivingDone return even when
                // the exchange failed.
                receivingDone.Set();
                
            }
            finally
            {
                // The socket is closed here too, so it is released when an exception skipped the
                // release in the try block. After the normal path, this repeats Close on a socket
                // that is already closed.
                if (hubclient != null)
                {
                    hubclient.Close();
                }
            }
        }

        /// <summary>
        /// Same connect, send and receive flow as the read, but without the pauses. Each event is
        /// reset just before its own step.
        /// </summary>
        public void ClientSockSetAutoMode(string ipaddr)
        {
            _ipaddress = ipaddr;
            Socket hubclient = null;
            try
            {


                // Establish the remote endpoint for the socket.
                

                IPAddress ipAddress = IPAddress.Parse(_ipaddress);
                

                IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

                // Create a TCP/IP socket.
                hubclient = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                connectionDone.Reset();

                // Connect to the remote endpoint.
                hubclient.BeginConnect(remoteEP,
            new AsyncCallback(ConnectCallback), hubclient);
                    connectionDone.WaitOne();

                // Nine bytes that ClientSockSetTwoMode and ClientSockSetFiveMode also send, except
                // for the last byte (0x01, 0x02 or 0x03 respectively).
                byte[] command = new byte[9];

                command[0] = 0x00;
                command[1] = 0x00;
                command[2] = 0x00;
                command[3] = 0x08;
                command[4] = 0x00;
                command[5] = 0x10;
                command[6] = 0x00;
                command[7] = 0x01;
                command[8] = 0x01;
                
                sendingDone.Reset();
                Send(hubclient, command);
                
                sendingDone.WaitOne();

                receivingDone.Reset();
               
                // SetReceive only waits for the reply to arrive. It does not decode it, so
                // _wifimode is not changed by a set call.
                SetReceive(hubclient);
                receivingDone.WaitOne();
                Console.WriteLine("Response received : {0}", response);

                // Release the socket.
                hubclient.Shutdown(SocketShutdown.Both);
                hubclient.Close();
                hubclient.Dispose();

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                
            }
            finally
            {
                if (hubclient != null)
                {
                    hubclient.Close();
                }
            }
        }

        public void ClientSockSetTwoMode(string ipaddr)
        {
            _ipaddress = ipaddr;
            Socket hubclient = null;
            try
            {


                // Establish the remote endpoint for the socket.


                IPAddress ipAddress = IPAddress.Parse(_ipaddress);

                IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

                // Create a TCP/IP socket.
                hubclient = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                connectionDone.Reset();

                // Connect to the remote endpoint.
                hubclient.BeginConnect(remoteEP,
            new AsyncCallback(ConnectCallback), hubclient);
                connectionDone.WaitOne();

                byte[] command = new byte[9];

                command[0] = 0x00;
                command[1] = 0x00;
                command[2] = 0x00;
                command[3] = 0x08;
                command[4] = 0x00;
                command[5] = 0x10;
                command[6] = 0x00;
                command[7] = 0x01;
                command[8] = 0x02;

                sendingDone.Reset();
                Send(hubclient, command);

                sendingDone.WaitOne();

                receivingDone.Reset();

                SetReceive(hubclient);
                receivingDone.WaitOne();
                Console.WriteLine("Response received : {0}", response);

                // Release the socket.
                hubclient.Shutdown(SocketShutdown.Both);
                hubclient.Close();
                hubclient.Dispose();
                // The two- and five-band setters hold their calling thread, and through it
                // HubDeviceViewModel's _bandLock, for 2 more seconds after closing. The auto
                // setter returns at once.
                Thread.Sleep(2000);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                
            }
            finally
            {
                if (hubclient != null)
                {
                    hubclient.Close();
                }
            }
        }

        public void ClientSockSetFiveMode(string ipaddr)
        {
            _ipaddress = ipaddr;
            Socket hubclient = null;
            try
            {


                // Establish the remote endpoint for the socket.

                IPAddress ipAddress = IPAddress.Parse(_ipaddress);

                IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

                // Create a TCP/IP socket.
                hubclient = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                connectionDone.Reset();
                // Connect to the remote endpoint.
                hubclient.BeginConnect(remoteEP,
            new AsyncCallback(ConnectCallback), hubclient);
                connectionDone.WaitOne();

                byte[] command = new byte[9];

                command[0] = 0x00;
                command[1] = 0x00;
                command[2] = 0x00;
                command[3] = 0x08;
                command[4] = 0x00;
                command[5] = 0x10;
                command[6] = 0x00;
                command[7] = 0x01;
                command[8] = 0x03;

                sendingDone.Reset();
                Send(hubclient, command);
                sendingDone.WaitOne();

                receivingDone.Reset();

                SetReceive(hubclient);
                receivingDone.WaitOne();
                Console.WriteLine("Response received : {0}", response);

                // Release the socket.
                hubclient.Shutdown(SocketShutdown.Both);
                hubclient.Close();
                hubclient.Dispose();
                Thread.Sleep(2000);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                
            }
            finally
            {
                if (hubclient != null)
                {
                    hubclient.Close();
                }
            }
        }


        /// <summary>
        /// Sets connectionDone on success and on failure, so the waiting thread is always released.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket hubclient = (Socket)ar.AsyncState;

                // Complete the connection.
                hubclient.EndConnect(ar);

                Console.WriteLine("Socket connected to {0}",
                    hubclient.RemoteEndPoint.ToString());

                // Signal that the connection has been made.
                connectionDone.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                connectionDone.Set();
            }
        }


        /// <summary>
        /// Starts a receive whose callback only signals completion.
        /// </summary>
        private void SetReceive(Socket hubclient)
        {
            try
            {
                // Create the state object.
                _state = new StateObject();
                _state.workSocket = hubclient;
                _bytesRead = hubclient.Available;

                hubclient.BeginReceive(_state.buffer, 0, StateObject.BufferSize, 0,
                new AsyncCallback(SetReceiveCallback), _state);
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                receivingDone.Set();
            }
        }

       

        /// <summary>
        /// Signals completion without calling EndReceive, so neither the byte count nor the buffer
        /// is used.
        /// </summary>
        private void SetReceiveCallback(IAsyncResult ar)
        {
            try
            {
                receivingDone.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }




        private void Receive( Socket hubclient)
        {
            try
            {
                // Create the state object.
                _state = new StateObject();
                _state.workSocket = hubclient;
                _bytesRead = hubclient.Available;
                hubclient.BeginReceive(_state.buffer, 0, StateObject.BufferSize,0,
                new AsyncCallback(ReceiveCallback), _state);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                receivingDone.Set();
            }
        }

        /// <summary>
        /// Example: if 9 or more bytes arrive and buffer[8] is 3, _WifiHubMode becomes 3 and
        /// _wifimode becomes WifiFiveMode.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                _bytesRead = _state.workSocket.EndReceive(ar);
                // A reply of 8 bytes or fewer gives 0. Because 0 matches no case, _wifimode keeps
                // its previous value.
                _WifiHubMode = _bytesRead > 8 ? _state.buffer[8] : 0;
                switch (_WifiHubMode)
                {
                    case 1:
                        _wifimode = WifiHubMode.WifiAutoMode;
                        break;
                    case 2:
                        _wifimode = WifiHubMode.WifiTwopointFourMode;
                        break;
                    case 3:
                        _wifimode = WifiHubMode.WifiFiveMode;
                        break;
                }

                receivingDone.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                receivingDone.Set();
            }
        }

        /// <summary>
        /// Sends the whole array in one BeginSend. SendCallback reports completion through
        /// sendingDone.
        /// </summary>
        private void Send(Socket hubclient, byte[] command)
        {

            // Begin sending the data to the remote device.
            hubclient.BeginSend(command, 0, command.Length, 0,
            new AsyncCallback(SendCallback), hubclient);

        }
        /// <summary>
        /// Logs the byte count and sets sendingDone on success or failure, so the sender's wait
        /// always ends.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket hubclient = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = hubclient.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to server.", bytesSent);

                // Signal that all bytes have been sent.
                sendingDone.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                sendingDone.Set();
            }
        }
    }
}
