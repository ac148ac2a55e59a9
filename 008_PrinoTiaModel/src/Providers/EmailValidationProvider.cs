using PrinoTia.Model.Providers.Interfaces;
using System;
using System.Net.Mail;

namespace PrinoTia.Model.Providers
{
    public class EmailValidationProvider : IEmailValidationProvider
    {
        /// <summary>
        /// True for a single plain address such as "name@host.tld", without display name or spaces.
        /// </summary>
        public bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                var address = new MailAddress(email);
                return address.Address == email && address.Host.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
