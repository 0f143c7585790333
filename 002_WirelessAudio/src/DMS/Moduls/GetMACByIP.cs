using System;
using System.Net;
using System.Runtime.InteropServices;

namespace WirelessAudio.DMS.Moduls
{
	/// <summary>
	/// Summary description for ARP.
	/// </summary>
	static class GetMACByIP
	{

		private const int MAXLEN_PHYSADDR = 8;

		private const int ERROR_INSUFFICIENT_BUFFER = 122;

        private static string _mac;

        [DllImport("IpHlpApi.dll")]
		[return: MarshalAs(UnmanagedType.U4)]
		private static extern int GetIpNetTable
			(
			IntPtr pIpNetTable,
			[MarshalAs(UnmanagedType.U4)] ref int pdwSize,
			bool bOrder
			);

		public static string GetMAC(string IP)
		{
            int macLen = 0;
            int err = GetIpNetTable(IntPtr.Zero, ref macLen, false);
            if (err != ERROR_INSUFFICIENT_BUFFER)
            {
                return string.Empty;
            }

			IntPtr buffer = IntPtr.Zero;
			// allocate the memory, do it in a try/finally block, to ensure that it is released.
			try 
			{
				buffer = Marshal.AllocCoTaskMem(macLen);
				// Get the mac address table into buffer
				err = GetIpNetTable(buffer, ref macLen, false);
				if (err != 0)
				{
					return string.Empty;
				}

				// get the number of rows in the table.
				int rows = Marshal.ReadInt32(buffer);
				IntPtr rowPtr = (IntPtr)((long)buffer + Marshal.SizeOf(typeof(int)));

				MIB_IPNETROW[] rowdata = new MIB_IPNETROW[rows];
                _mac = string.Empty;

                for (int i = 0; i < rows; i++)
				{
					rowdata[i] = (MIB_IPNETROW) Marshal.PtrToStructure( (IntPtr) ( (long) rowPtr + (i * Marshal.SizeOf(typeof(MIB_IPNETROW))) ), typeof(MIB_IPNETROW));
					IPAddress ipaddr = new IPAddress(BitConverter.GetBytes(rowdata[i].dwAddr));
					if (IP.Equals(ipaddr.ToString()))
					{
						_mac = rowdata[i].mac0.ToString("X2") +
									"-" + rowdata[i].mac1.ToString("X2") +
									"-" + rowdata[i].mac2.ToString("X2") +
									"-" + rowdata[i].mac3.ToString("X2") +
									"-" + rowdata[i].mac4.ToString("X2") +
									"-" + rowdata[i].mac5.ToString("X2");
						break;
					}
				}
			}
			finally {
				// Free the memory.
				Marshal.FreeCoTaskMem(buffer);
			}

			return _mac;
		}
	}
}
