namespace AbApi.Model.DataTransferObjects
{
    /// <summary>
    /// The registered user an API call is made for.
    /// </summary>
    public class User
    {
        public string AbUserId { get; set; }

        public string Email { get; set; }
    }
}
