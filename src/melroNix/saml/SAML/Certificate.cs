/*
 * Wraps an X509Certificate2 loaded from raw bytes or from a string holding one character per byte,
 * and reports whether it has expired.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace melroNix.saml.SAML
{
    public class Certificate
    {
        public X509Certificate2 cert;

        public void LoadCertificate(string certificate)
        {
            this.LoadCertificate(StringToByteArray(certificate));
        }

        public void LoadCertificate(byte[] certificate)
        {
            this.cert = new X509Certificate2(certificate);
        }
        /// <summary>
        /// Each character keeps only its low 8 bits, so the string must carry one byte per
        /// character, as Latin-1 text does.
        /// </summary>
        public static byte[] StringToByteArray(string st)
        {
            byte[] bytes = new byte[st.Length];
            for (int i = 0; i < st.Length; i++)
            {
                bytes[i] = (byte)st[i];
            }
            return bytes;
        }
        public bool isX509CertificateExpired()
        {
            if (Convert.ToDateTime(cert.GetExpirationDateString()) > DateTime.UtcNow)
                return false;
            else
                return true;
        }
    }
}
