/*
 * Moves binary objects between the device and a storage server over raw TCP sockets. For each
 * transfer the web app is first asked over HTTP for the target ip, port and a ready-made request
 * header. That header is then sent on a socket and the HTTP-style reply is parsed by hand.
 * Integrity is checked by comparing the reply's ETag with the MD5 of the data, which decides
 * whether a download's bytes are kept and whether an upload succeeded. File helpers map local
 * photo paths under day folders to remote keys of the form tsfimages/month/day/name and back.
 */
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;

using ZXing.Mobile;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;

namespace Brilenor.Trm.Mobile
{
    class ObjectStorage
    {
		/// <summary>
		/// Returns the object body, or null when the reply is not 200 OK, has no ETag, fails the
		/// MD5 check or a SocketException occurs.
		/// </summary>
		public byte[] GetObject(string name)
		{
			byte[] _return = null;
			string _md = "";
			string ip = "";
			int port= 0;
			string header = "";
			//发送获取Tcp-Socket参数的请求
			try{
				System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
				var u = Global.WebAppAddress+"Trm/GetObjectHeader?userToken=" + Global.UserToken.ToString() + "&name=" + name;
				string rep = client.GetStringAsync(u).Result;
				if (rep != null)
				{
                    Newtonsoft.Json.Linq.JObject j = Newtonsoft.Json.Linq.JObject.Parse(rep);
					j["UserToken"].ToObject<Guid>();
					ip = j["ip"].ToObject<string>();
					port= j["port"].ToObject<int>();
					header = j["header"].ToObject<string>();
				}
			}
			catch(Exception){
			}

			byte[] bytes=new byte[1024];
			IPEndPoint remoteEP= new IPEndPoint(System.Net.Dns.GetHostEntry(ip).AddressList[0], port);
			Socket sender= new Socket(AddressFamily.InterNetwork, 
			                          SocketType.Stream,ProtocolType.Tcp);
			try 
			{
				sender.Connect(remoteEP);
				sender.Send(Encoding.ASCII.GetBytes(header));
				
				int bytesRec = 0;
				string str = "";
				StringBuilder _mess=new StringBuilder();
				// Reads until the server closes the connection (Receive returns 0); each byte
				// becomes one char, so char positions in _mess equal byte positions in the reply
				// and the body can be copied back byte for byte.
				do
				{
					bytesRec=sender.Receive(bytes);
					for (int i = 0; i < bytesRec; i++)
					{
						_mess.Append((char)bytes[i]);
					}
				} while (bytesRec != 0);
				sender.Shutdown(SocketShutdown.Both);
				sender.Close();
				str = _mess.ToString();
				if (str.IndexOf("HTTP/1.1 200 OK") != -1)
				{
					int index = str.IndexOf("ETag: \"");
					if (index != -1)
					{
						// index points at the E of ETag, so this finds the opening quote; the MD5
						// text lies between it and the next quote.
						index = str.IndexOf("\"", index);
						int endIndex = str.IndexOf("\"", index + 1);
						string md = str.Substring(index + 1, endIndex - index - 1);

						int _contentLengthIndex = str.IndexOf("Content-Length: ");
						int _returnIndex = str.IndexOf("\r\n", _contentLengthIndex);
						// 16 is the length of "Content-Length: "; for a line "Content-Length: 5"
						// ending in CRLF the substring is "5".
						int _contentLen = int.Parse(str.Substring(_contentLengthIndex + 16, _returnIndex - _contentLengthIndex - 16));
						// The body starts after the first blank line, four characters past the
						// CRLFCRLF.
						int _contentDataIndex = str.IndexOf("\r\n\r\n");
						string _strContent = str.Substring(_contentDataIndex + 4, _contentLen);
						_return = new byte[_contentLen];
						for (int i = 0; i < _contentLen; i++)
						{
							_return[i] = (byte)_mess[_contentDataIndex + 4 + i];
						}

						_md = Global.GetMd5(_return);
						// Case-insensitive compare of the hex digests; a mismatch discards the
						// body.
						if (md.ToUpper() != _md.ToUpper())
						{
							_return = null;
						}
					}
				}
			}
			catch(SocketException)
			{
				_return = null;
			}
			return _return;
		}

        public bool PutObject(string name,byte[] fileData)
        {
            bool result = false;

            // The MD5 and length go to the web app with the header request, and the same MD5 is
            // later matched against the returned ETag.
            string _md = Global.GetMd5(fileData);
			
			string ip="";
			int port=0;
			string header = "";
			//发送获取Tcp-Socket参数的请求
			try{
				System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
				var u = Global.WebAppAddress + "Trm/PutObjectHeader?userToken=" + Global.UserToken.ToString() + "&name=" + name+"&md5="+_md+"&dataLength="+fileData.Length.ToString();
				string rep = client.GetStringAsync(u).Result;
				if (rep != null)
				{
                    Newtonsoft.Json.Linq.JObject j = Newtonsoft.Json.Linq.JObject.Parse(rep);
					ip = j["ip"].ToObject<string>();
					port= j["port"].ToObject<int>();
					header = j["header"].ToObject<string>();
				}
			}
			catch(Exception){
			}			
			// A blank header, including one left empty by a failed header request, skips the
			// upload and returns false.
			if(header.Trim()!="")
			{
				//发送数据
				try{
					byte[] bytes=new byte[1024];
					IPEndPoint remoteEP= new IPEndPoint(System.Net.Dns.GetHostEntry(ip).AddressList[0], port);
					Socket sender= new Socket(AddressFamily.InterNetwork, 
					                          SocketType.Stream,ProtocolType.Tcp);
					sender.Connect(remoteEP);
					byte[] src=new byte[header.Length+fileData.Length];
					// ASCII encoding yields one byte per char, so header.Length is the header's
					// byte count and the file data starts right after it.
					Array.Copy(Encoding.ASCII.GetBytes(header),src,header.Length);
					Array.Copy(fileData,0,src,header.Length,fileData.Length);
					int bytesSent=sender.Send(src);
					string _resp = "";
					if (bytesSent == src.Length)
					{
						int bytesRec = 0;
						do
						{
							try
							{
								// A failed Receive counts as end of stream.
								bytesRec = sender.Receive(bytes);
							}
							catch
							{
								bytesRec = 0;
							}
							_resp += Encoding.Default.GetString(bytes, 0, bytesRec);
							// Stops as soon as the accumulated text contains the 200 status line,
							// without waiting for the server to close.
							if(_resp.IndexOf("HTTP/1.1 200 OK")!=-1)
								break;
							// Placeholder for an empty first read; it contains no 200 status, so
							// the result stays false.
							if (_resp == "")
								_resp = "没有接收数据";
						} while (bytesRec != 0);
					}
					else _resp = "发送不完整";
					sender.Shutdown(SocketShutdown.Both);
					sender.Close();
					
					if (_resp.IndexOf("HTTP/1.1 200 OK") != -1)
					{
						int index = _resp.IndexOf("ETag: \"");
						if (index != -1)
						{
							index = _resp.IndexOf("\"", index);
							int endIndex = _resp.IndexOf("\"", index + 1);
							string md = _resp.Substring(index + 1, endIndex - index - 1);
							// Success requires the server's ETag to equal the local MD5, ignoring
							// case.
							if (md.ToUpper() ==_md.ToUpper())
							{
								result = true;
							}
						}
					}
				}
				catch(SocketException)
				{
					result = false;
				}
			}
			return result;
        }

        private byte[] ConvertToBinary(string filePath)
        {
            FileStream fs = new FileInfo(filePath).OpenRead();
            byte[] data = new byte[fs.Length];
            // Reads the whole file with one Read call into a buffer sized to its length.
            fs.Read(data, 0, System.Convert.ToInt32(fs.Length));
            fs.Close();
            return data;
        }

        private bool ConvertToFile(string filePath, byte[] data)
        {
            bool r = false;
            FileStream fs;
            // Create runs outside the try, so an error opening the file propagates; only write
            // errors turn into a false result.
            fs = System.IO.File.Create(filePath, data.Length);
            try
            {
                fs.Write(data, 0, data.Length);
                r = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                fs.Close();

            }
            return r;
        }

        private bool PutObject(string filePath)
        {
            bool r = false;

            byte[] data = ConvertToBinary(filePath);
            // Files of ten bytes or fewer are neither uploaded nor deleted.
            if (data.Length > 10)
            {
                string[] parts = filePath.Split('\\');
                if (parts.Length > 2)
                {
                    // The parent folder name is the day key and its first six characters the month
                    // key: for ...\ABCDEFGH\x.png the remote key is
                    // /tsfimages/ABCDEF/ABCDEFGH/x.png. A parent name shorter than six characters
                    // throws in Substring.
                    string dayPath = parts[parts.Length - 2];
                    string monthPath = dayPath.Substring(0, 6);
                    string imageName = parts[parts.Length - 1];
                    string remoteFilePath = "/tsfimages/" + monthPath + "/" + dayPath + "/" + imageName;

                    r = PutObject(remoteFilePath, data);
                    if (r)
                    {
                        // The local copy is removed only after the server has confirmed the MD5.
                        System.IO.File.Delete(filePath);
                    }
                }
            }
            return r;
        }


        /// <param name="logTime">记录的日期，指png文件所属的日期，也许是今天，也许是过去的日子</param>
        /// <param name="imgName">自称，指obj在ceph:bucket上的名字，一定带全目录</param>
        public bool GetObject(DateTime logTime, string imgName)
        {
            bool r = false;
            string loc = "\\Storage Card\\土石方照片";
            // yyyyMMdd day key; its first six characters give the yyyyMM month key used in the
            // remote path.
            string s_day = logTime.ToString("yyyyMMdd");
            string s_month = s_day.Substring(0, 6);


            // Entries are separated by ';' and each has comma-separated fields whose first is the
            // file name; for "a.png,x;b.png" the names are a.png and b.png.
            string[] strs = imgName.Split(';');

            string remoteDir = "tsfimages/" + s_month + "/" + s_day + "/";
            string localDir = loc + "\\" + s_day + "\\";

            if (strs != null)
            {
                foreach (string str in strs)
                {
                    string[] strs_img = str.Split(',');
                    // Names with a path separator, colon or NUL, and names that are . or .., are
                    // skipped, so each file stays inside localDir and remoteDir.
                    if (strs_img != null && strs_img.Length > 0 && strs_img[0].Trim().Length > 0 && IsPlainFileName(strs_img[0]))
                    {
                        string remotefile = remoteDir + strs_img[0];
                        string localfile = localDir + strs_img[0];
                        // Files already on the device are not downloaded again.
                        if (!File.Exists(localfile))
                        {
                            byte[] data = GetObject(remotefile);
                            if (data != null && data.Length > 10)
                            {
                                // r is overwritten on each write, so the result reflects only the
                                // last file written; skipped or existing files leave it unchanged.
                                r = ConvertToFile(localfile, data);
                            }
                        }
                    }
                }
            }
            return r;
        }

        private static bool IsPlainFileName(string name)
        {
            string n = name.Trim();
            // The character check uses the untrimmed name, while the dot checks use the trimmed
            // one.
            return name.IndexOfAny(new char[] { '/', '\\', ':', '\0' }) == -1
                && n != "." && n != "..";
        }

    }
}
