/*
 * Wraps one FtpWebRequest at a time for a fixed server base address and login. The constructor
 * makes sure the base address ends in a slash, and Connect then builds a request for that address
 * plus a relative path. Depending on the FTP method, Connect opens an upload stream, fetches only
 * a response, or fetches a response and its data stream. Callers use those through the Stream and
 * Response properties, then call Dispose to close them. Each Connect overwrites the request,
 * response and stream fields, so Dispose belongs between calls.
 */
using System;
using System.Net;
using System.IO;

public class Ftp
{
    private string _address;
    private string _id;
    private string _pw;

    private FtpWebRequest _request;
    private FtpWebResponse _response;
    private Stream _stream;    

    public Ftp(string address, string id, string pw)
    {
        this._address = address;

        if (this._address.Substring(this._address.Length - 1, 1) != "/")
        {
            this._address += "/";
        }
        
        this._id = id;
        this._pw = pw;
    }

    public string Address
    {
        get { return this._address; }
    }

    public FtpWebRequest Request
    {
        get { return this._request; }
    }

    public FtpWebResponse Response
    {
        get { return this._response; }
        set { this._response = value; }
    }

    public Stream Stream
    {
        get { return this._stream; }
    }

    public void Connect(string filePath, string method)
    {
        try
        {          
            string fullAddress = this._address + filePath;

            this._request = (FtpWebRequest)FtpWebRequest.Create(fullAddress);
            this._request.Credentials = new NetworkCredential(this._id, this._pw);
            // Binary mode sends bytes without line-ending translation, passive mode has the client
            // open the data connection, and keep-alive lets the control connection be reused.
            this._request.UseBinary = true;
            this._request.UsePassive = true;
            this._request.KeepAlive = true;            

            this._request.Method = method;

            // Methods not listed below only get Method set, and no stream or response is requested
            // here.
            switch (method)
            {
                case WebRequestMethods.Ftp.UploadFile:
                    // For uploads the caller writes the file bytes into this stream; no response
                    // is read here, but the Response setter lets a caller store one so that
                    // Dispose closes it.
                    this._stream = this._request.GetRequestStream();
                    break;

                case WebRequestMethods.Ftp.DeleteFile:
                case WebRequestMethods.Ftp.GetDateTimestamp:
                case WebRequestMethods.Ftp.GetFileSize:
                case WebRequestMethods.Ftp.MakeDirectory:
                    this._response = (FtpWebResponse)this._request.GetResponse();                    
                    break;

                case WebRequestMethods.Ftp.DownloadFile:
                case WebRequestMethods.Ftp.ListDirectory:
                case WebRequestMethods.Ftp.ListDirectoryDetails:
                    this._response = (FtpWebResponse)this._request.GetResponse();
                    this._stream = this._response.GetResponseStream();                    
                    break;
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Closes the stream before the response it may have come from, then drops the request
    /// reference.
    /// </summary>
    public void Dispose()
    {
        if (null != _stream)
        {
            this._stream.Close();
        }

        if (null != _response)
        {
            this._response.Close();
        }

        this._request = null;
    }
}
