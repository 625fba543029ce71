/*
 * Signs in to YouTube with ClientLogin and uploads a video file with its metadata over the GData
 * API, using Unity WWW requests inside coroutines. Authorize posts the credentials and stores the
 * Auth token and YouTubeUser from the reply. Upload relies on both values, so it must run after
 * Authorize completes. Upload sends a multipart/related body made of an Atom metadata entry
 * followed by the raw video bytes. It then records the outcome in uploadError and uploadText, and
 * opens the video's page when the reply contains its link.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Each member's name is written as the category text, so Sports becomes &lt;media:category
/// ...&gt;Sports&lt;/media:category&gt;.
/// </summary>
[System.Serializable]
public enum Catagory { Film, Autos, Music, Animals, Sports, Travel, Shortmov, Videoblog, Games, Comedy, People, News, Entertainment, Education, Howto, Nonprofit, Tech };

[System.Serializable]
public class YouTubeUploader : MonoBehaviour {
  //private
  private string username;
  private string password;

  //public
  public string  uploadError;
  public string  uploadText;
  public string  authCode;
  public string  youtubeUser;
  /// <summary>
  /// Sent as the X-GData-Client header on each upload, alongside devCode as X-GData-Key.
  /// </summary>
  private string clientCode =  "YOUR_CLIENT_ID.apps.googleusercontent.com";
  private string devCode  = "key=YOUR_DEVELOPER_KEY";
  private int    timeout  = 300000;
  /// <summary>
  /// Multipart bodies separate lines with CRLF.
  /// </summary>
  private string lineTerm = "\r\n";
  private const string boundaryheader = "--trailsinthesand98238973287"; 
  /// <summary>
  /// A part delimiter is "--" plus the boundary parameter named in Content-Type, so this string
  /// begins with four dashes while the header carries boundaryheader; the closing delimiter adds a
  /// trailing "--".
  /// </summary>
  private string boundary = "--" + boundaryheader;
        
  public IEnumerator Authorize(string username, string password) {
    // Cleared first so a failed sign-in leaves authCode null rather than holding a stale token.
    authCode   = null;
    this.username = username;
    this.password = password;
    // Authorization
    string url = "https://www.google.com/youtube/accounts/ClientLogin";
    UTF8Encoding encode = new UTF8Encoding();
    // Escaping keeps an & or = in the e-mail or password from splitting the form fields; a null
    // credential is sent as empty.
    byte[] contents = encode.GetBytes("Email=" + Uri.EscapeDataString(username ?? string.Empty) + "&Passwd=" + Uri.EscapeDataString(password ?? string.Empty) + "&service=youtube&source=ExampleCompany.Baseball.Replay");
    Hashtable headers= new Hashtable();
    headers.Add("Content-Type", "application/x-www-form-urlencoded");
    WWW client   = new WWW(url, contents, headers);     
    
    yield return client;
    if (client.error != null)
      print(client.error);
    string response = client.text;
    if (response.Contains("Error"))
        Debug.Log (response);
    if (response.Contains("CaptchaUrl"))
            Application.OpenURL("https://www.google.com/accounts/DisplayUnlockCaptcha");
    if (response.Contains("Info=InvalidSecondFactor"))
            Application.OpenURL("https://www.google.com/accounts/IssuedAuthSubTokens");
    if (response.Contains("Error"))
            uploadError = response;

    // Reply lines have the form Name=value, so Auth=abc123 sets authCode to abc123; a value
    // containing '=' splits into more than two parts and is ignored.
    string[] split = response.Split('\n');
    foreach (string s in split) {
        string[] nvsplit = s.Split('=');
        if (nvsplit.Length == 2 && nvsplit[0] == "Auth")
            authCode = nvsplit[1];
        if (nvsplit.Length == 2 && nvsplit[0] == "YouTubeUser")
            youtubeUser = nvsplit[1];
    }
  }            
    
  public string  GetHeader(string title,  string  description,  Catagory  catagory,  string keywords,  string videoFileName) {
    StringBuilder sb = new StringBuilder();
    sb.Append(boundary + lineTerm);
    sb.Append("Content-Type: application/atom+xml; charset=UTF-8" + lineTerm);
    sb.Append(lineTerm);
    sb.Append("<?xml version=\"1.0\"?><entry xmlns=\"http://www.w3.org/2005/Atom\" ");
    sb.Append("xmlns:media=\"http://search.yahoo.com/mrss/\" xmlns:yt=\"http://gdata.youtube.com/schemas/2007\">");
    // SecurityElement.Escape replaces XML special characters, so a title such as A&B is sent as
    // A&amp;B.
    sb.AppendFormat("<media:group><media:title type=\"plain\">{0}</media:title>", System.Security.SecurityElement.Escape(title));
    sb.AppendFormat("<media:description type=\"plain\">{0}</media:description>", System.Security.SecurityElement.Escape(description));
    sb.AppendFormat("<media:category scheme=\"http://gdata.youtube.com/schemas/2007/categories.cat\">{0}</media:category>", catagory);
    sb.AppendFormat("<media:keywords>{0}</media:keywords>", System.Security.SecurityElement.Escape(keywords));
    sb.Append("</media:group></entry>" + lineTerm);
    sb.Append(boundary + lineTerm);
    sb.Append("Content-Type: video/*" + lineTerm);
    sb.Append("Content-Transfer-Encoding: binary" + lineTerm);
    // The blank line ends this part's headers, so the video bytes that Upload appends become the
    // body of the second part.
    sb.Append(lineTerm);
    return sb.ToString();
  } 
    
  public IEnumerator Upload(string title, string description, Catagory catagory, string keywords, string videoFileName) {
    uploadError = null;
    uploadText = null;
    string contentUrl = "https://uploads.gdata.youtube.com/feeds/api/users/" + youtubeUser + "/uploads";
    byte[] header = System.Text.Encoding.UTF8.GetBytes(GetHeader(title, description, catagory, keywords, videoFileName));
    // The whole video is read into memory, then copied together with the header and the closing
    // delimiter into one array sized as the sum of the three.
    byte[] vidData = System.IO.File.ReadAllBytes(videoFileName);
    byte[] ending = System.Text.Encoding.UTF8.GetBytes(lineTerm + boundary + "--");
    byte[] final = new byte[header.Length + vidData.Length + ending.Length];        
    int posCount  = 0;
    for (int i = 0; i < header.Length; i++, posCount++)
        final[posCount] = header[i];
    for (int i = 0; i < vidData.Length; i++, posCount++)
        final[posCount] = vidData[i]; 
    for (int i = 0; i < ending.Length; i++, posCount++)
        final[posCount] = ending[i];                 
    
    // Upload to ContentUrl
    Hashtable headers = new Hashtable();
    headers.Add("Host", "uploads.gdata.youtube.com");
    // Uses authCode from Authorize; if it is null the header is just "GoogleLogin auth=".
    headers.Add("Authorization", "GoogleLogin auth=" + authCode);
    headers.Add("GData-Version", "2");
    headers.Add("X-GData-Key", devCode);
    headers.Add("X-GData-Client", clientCode);                
    headers.Add("Slug", Path.GetFileName(videoFileName));
    headers.Add("Content-Type", "multipart/related; boundary=\"" + boundaryheader + "\";");
    headers.Add("Content-Length", final.Length.ToString());
    headers.Add("Connection", "close");
    WWW client   = new WWW(contentUrl, final, headers);     
    
    yield return client;
    if (client.error != null) {
      print(client.error);
      uploadError = client.error;
    }
    // uploadText is set even after an error, so callers check uploadError to tell success from
    // failure.
    uploadText = client.text; 
    print("Upload Complete:\n" + uploadText);
    if (uploadText.Contains("</title><link rel='alternate' type='text/html' href='")) {
        // Example: in ...href='URL'/><link..., the text after the marker is cut at '/><link,
        // leaving just URL.
        string link  = uploadText.Substring(client.text.IndexOf("</title><link rel='alternate' type='text/html' href='"));
        link = link.Replace("</title><link rel='alternate' type='text/html' href='", string.Empty);
        link = link.Substring(0, link.IndexOf("'/><link"));
        print(link);
        Application.OpenURL(link);
    }
  }                             
}  
