/*
 * Stores MD5 digests of strings as a trie of nested Hashtables, one level per digest byte, with
 * the byte values as keys. A lookup walks the same byte path and fails at the first missing key,
 * so Contains needs up to 16 Hashtable lookups however many entries are stored.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;

namespace Backup
{
    class FastHashtable
    {
        #region member
        private Hashtable m_hashtable = new Hashtable();
        #endregion

        #region constructor
        public FastHashtable()
        {
            
        }
        #endregion

        public void Add(string value)
        {
            // Add stores the MD5 of the text, and Contains looks up the MD5 of the
            // text. A string added here therefore matches in Contains, since both
            // follow the same stored path.
            byte[] hash = GetMD5Hash(value);
            Add(hash);
        }

        /// <summary>
        /// Walks or creates one nested table per byte, reusing a branch when an earlier digest
        /// shares the same leading bytes. Adding a digest twice creates nothing new.
        /// </summary>
        public void Add(byte[] hash)
        {
            Hashtable insert = m_hashtable;
            for (int i = 0; i < hash.Length; i++)
            {
                if (insert.Contains(hash[i]))
                {
                    insert = (Hashtable)insert[hash[i]];
                }
                else
                {
                    Hashtable h1 = new Hashtable();
                    insert.Add(hash[i], h1);
                    insert = h1;
                }
            }
        }

        /// <summary>
        /// Returns true only if every byte of the text's digest is found along the path.
        /// </summary>
        public bool Contains(string value)
        {
            byte[] hash = GetMD5Hash(value);
            bool contains = true;
            Hashtable insert = m_hashtable;
            for (int i = 0; i < hash.Length; i++)
            {
                if (insert.Contains(hash[i]))
                {
                    insert = (Hashtable)insert[hash[i]];
                }
                else
                {
                    contains = false;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// The text is turned into bytes with the system default encoding before hashing, so Add
        /// and Contains hash alike only under the same encoding.
        /// </summary>
        public static byte[] GetMD5Hash(string TextToHash)
        {
            MD5CryptoServiceProvider  MD5 = new MD5CryptoServiceProvider ();
            byte[] textToHash = Encoding.Default.GetBytes(TextToHash);
            return MD5.ComputeHash(textToHash);
        }
    }
}
