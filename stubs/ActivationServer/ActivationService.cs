// Stand-in for the PELRIMEX activation (licence) web service. It knows no purchase, so it refuses
// every request: it checks the request as the service would and answers with the refusal code,
// never with an activation code.
using System;
using System.Text.RegularExpressions;

namespace ActivationServer
{
    public static class ActivationService
    {
        /// <summary>Refusal codes, as the client reads them.</summary>
        public const int CONST_I_INVALID_DATA = 2;
        public const int CONST_I_UNKNOWN_SERIAL_NUMBER = 9;

        /// <summary>Every request asked, newest last (seed, serial, request code).</summary>
        public static readonly System.Collections.Generic.List<string[]> Requests = new System.Collections.Generic.List<string[]>();

        /// <summary>
        /// Answers an activation request with a refusal code: invalid data for a malformed request,
        /// otherwise an unknown serial number, since no purchase exists here.
        /// </summary>
        public static int Activate(string sWebServiceKey, string sProductSeed, string sSerialNumber, string sRequestCode)
        {
            lock (Requests) Requests.Add(new[] { sProductSeed, sSerialNumber, sRequestCode });
            if (String.IsNullOrEmpty(sProductSeed) || String.IsNullOrEmpty(sRequestCode) || sSerialNumber == null || !Regex.IsMatch(sSerialNumber, @"^\d{3}-\d{8}$"))
            {
                return CONST_I_INVALID_DATA;
            }
            return CONST_I_UNKNOWN_SERIAL_NUMBER;
        }
    }
}
