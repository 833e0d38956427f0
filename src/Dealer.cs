/*
 * A plain data carrier with public fields and no logic. The fixtures fill only some fields and
 * leave the rest null, false or zero. UpdateDealerChangesTheGivenDetailsOnly sends one with just
 * three fields set and expects the stored values of the unset ones to survive.
 */
namespace PelvoDor.Objects
{
    /// <summary>
    /// A dealer's registration details as DealerData.Add and UPDATE_DEALER send them.
    /// </summary>
    public class Dealer
    {
        public string DealerName;
        public string Director;
        public string CompanyRegistration;
        public string VAT;
        public string StreetAddress1;
        public string StreetAddress2;
        public string StreetAddressPostalCode;
        public string PostalAddress1;
        public string PostalAddress2;
        public string PostalAddressCode;
        public string TelephoneNumber;
        public string MobileNumber;
        public string EmailAddress;
        public int DealerShipStatusId;
        public string FSPNumber;
        public string FinanceHouse;
        public string DealerUserName;
        public string DealerPassword;
        public bool EMWebsite;
        public bool ZamWebsite;
        public bool PremWebsite;
        public bool Cars2Website;
        public string DealerWebsite;
    }
}
