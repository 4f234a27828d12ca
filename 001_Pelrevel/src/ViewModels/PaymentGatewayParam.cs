/*
 * Names the form fields of a payment gateway request: reference, transaction type, amount, tax and
 * currency, access and profile ids, signing fields, and bill-to details. Each value is the literal
 * field key, so editing one changes that key wherever it is used. Because they are const, callers
 * copy the values into their own assemblies at compile time, and those assemblies must be rebuilt
 * after a change.
 */
namespace Pelrevel.ViewModels
{
    public static class PaymentGatewayParam
    {
        public const string REFERENCE_NUMBER = "reference_number";
        public const string TRANSACTION_TYPE = "transaction_type";
        public const string CURRENCY = "currency";
        public const string AMOUNT = "amount";
        public const string TAX_AMOUNT = "tax_amount";
        public const string LOCALE = "locale";
        public const string ACCESS_KEY = "access_key";
        public const string PROFILE_ID = "profile_id";
        public const string MERCHANT_ID = "merchant_id";
        public const string TRANSACTION_UUID = "transaction_uuid";
        public const string SIGNED_DATE_TIME = "signed_date_time";
        public const string SIGNED_FIELD_NAMES = "signed_field_names";
        public const string SIGNATURE = "signature";
        public const string PAYMENT_METHOD = "payment_method";
        public const string BILL_TO_FORENAME = "bill_to_forename";
        public const string BILL_TO_SURNAME = "bill_to_surname";
        public const string BILL_TO_EMAIL = "bill_to_email";
        public const string BILL_TO_ADDRESS_LINE1 = "bill_to_address_line1";
        public const string BILL_TO_ADDRESS_CITY = "bill_to_address_city";
        public const string BILL_TO_ADDRESS_COUNTRY = "bill_to_address_country";
        public const string BILL_TO_ADDRESS_POSTAL_CODE = "bill_to_address_postal_code";
        public const string BILL_TO_ADDRESS_STATE = "bill_to_address_state";
    }
}
