using System;

namespace ICPBravoAccess.Windows.Common.models
{
  /// <summary>
  /// Class to send the response from the application.
  /// </summary>
  public class ResponseModel
  {
    public  string requestId { get; set; }

    public string internalId { get; set; }
    
    public ResponseCode statusCode { get; set; }

    public string statusMessage { get; set; }
    
    public string content { get; set; }
    
    public DateTime date { get; set; }
    
    /// <summary>
    /// To return basic information (for signature scenarios). Browser blocks this parameter.
    /// </summary>
    public util.Browser browser { get; set; }

    public bool IsExtension { get; set; }

    public ResponseModel(string id, string intId, response.ResponseContent obj, ResponseCode code, string message = "")
    {
      requestId = id;
      internalId = intId;
      // content holds obj as a JSON string, so the outer model carries nested JSON as text. A null
      // obj becomes the text "null".
      content = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
      statusCode = code;
      statusMessage = message;
      // Local time, not UTC.
      date = System.DateTime.Now;
    }
  }
}
