using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using CalvaVel.Data;

namespace CalvaVel.Helpers
{
    /// <summary>
    /// Checks a controller's certificate against the public key the profile got from the access-ID
    /// lookup. Controllers use their own certificates, so without a known key (manual profiles, or
    /// no profile) any certificate is accepted.
    /// </summary>
    public class NORSAVANServiceCertValidator : X509CertificateValidator
    {
        private readonly ConnectionProfile mProfile;

        public NORSAVANServiceCertValidator(ConnectionProfile profile)
        {
            mProfile = profile;
        }

        public override void Validate(X509Certificate2 certificate)
        {
            if (string.IsNullOrEmpty(mProfile?.PublicKey)) return;
            if (certificate == null || certificate.GetPublicKeyString() != mProfile.PublicKey)
                throw new SecurityTokenValidationException("The server certificate does not match the profile's public key.");
        }
    }
}
