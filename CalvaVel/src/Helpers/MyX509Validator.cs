/*
 * Certificate validator that rejects a null certificate, then applies the framework's chain-trust
 * check.
 */
using System;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;

namespace CalvaVel.Helpers
{
    public class MyX509Validator : X509CertificateValidator
    {
        public override void Validate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            // Chain trust throws when the chain fails validation, so returning normally means the
            // certificate passed.
            X509CertificateValidator.ChainTrust.Validate(certificate);
        }
    }
}
