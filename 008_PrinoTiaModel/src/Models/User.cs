/*
 * Local user record holding names, an email and an id string; two users are equal when their
 * computed hash codes match.
 */
using System;

namespace PrinoTia.Model.Models
{
    public class User
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string AbUserId { get; set; }

        /// <summary>
        /// Each new instance gets a fresh GUID string as AbUserId, so two users built with the same
        /// names and email still differ until AbUserId is overwritten.
        /// </summary>
        public User()
        {
            AbUserId = Guid.NewGuid().ToString();
        }

        public override string ToString()
        {
            return "Email: " + Email + " FirstName: " + FirstName + " LastName: " + LastName + " AbUserId: " + AbUserId;
        }

        public override bool Equals(object obj)
        {
            var user = obj as User;

            if (obj == null)
            {
                return false;
            }

            if (!(user is User))
            {
                return false;
            }

            // Equal exactly when GetHashCode returns the same value for both users.
            return user.GetHashCode() == GetHashCode();
        }

        public override int GetHashCode()
        {
            var hash = 13;

            // Blank or null fields add nothing to the hash, and each present field is folded in as
            // hash * 7 + field hash.
            if (!(string.IsNullOrWhiteSpace(Email)))
            {
                hash = (hash * 7) + Email.GetHashCode();
            }

            if (!(string.IsNullOrWhiteSpace(FirstName)))
            {
                hash = (hash * 7) + FirstName.GetHashCode();
            }

            if (!(string.IsNullOrWhiteSpace(LastName)))
            {
                hash = (hash * 7) + LastName.GetHashCode();
            }

            if (!(string.IsNullOrWhiteSpace(AbUserId)))
            {
                hash = (hash * 7) + AbUserId.GetHashCode();
            }

            return hash;
        }
    }
}
