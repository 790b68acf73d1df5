/*
 * Carries the outcome of one API call: an error flag, HTTP status, message, description and any
 * decoded reply data, along with a one-line summary used for logging.
 */
namespace MelreRa
{
    public class WebResult
    {
        public bool IsError { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }
        public object Data { get; set; }

        public WebResult(bool isError)
        {
            IsError = isError;
        }

        public override string ToString()
        {
            // Null or empty text fields print as N/A, so a success with only Message set reads:
            // Success. Status = N/A, Message = Success, Description = N/A.
            string error = "Success";
            if (IsError)
            { 
                error = "Error"; 
            }

            string status = "N/A";
            string message = "N/A";
            string description = "N/A";

            if (!string.IsNullOrEmpty(Status))
            {
                status = Status;
            }

            if (!string.IsNullOrEmpty(Message))
            {
                message = Message;
            }

            if (!string.IsNullOrEmpty(Description))
            {
                description = Description;
            }

            return string.Format("{0}. Status = {1}, Message = {2}, Description = {3}", error, status, message, description);
        }
    }
}
