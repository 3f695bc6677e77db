/*
 * Serializable settings for a test store setup, plus a builder that turns a TestingXML object into
 * a CurrentApp XML document as a string. CreateTestingXML writes the declaration and root element,
 * then the listing section, then the license section. A helper fills each section by appending
 * lines to the shared StringBuilder. The other classes hold the data those helpers read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ValneZo.Store.Metro
{
    [Serializable]
    public class Settings
    {
        public String identifier;
        public bool isTesting;
        public String testXMLPath;
        public TestingXML testingXML;

        public static String CreateTestingXML(TestingXML testingXML)
        {
            // The declaration is the builder's starting text without a line break, so <CurrentApp>
            // follows it on the same line; all later lines come from AppendLine.
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-16\" ?>");
            xml.AppendLine("<CurrentApp>");

            xml.AppendLine("\t<ListingInformation>");
            CreateListingInformationXML(testingXML, xml);
            xml.AppendLine("\t</ListingInformation>");

            xml.AppendLine("\t<LicenseInformation>");
            CreateLicenseinformationXML(testingXML, xml);
            xml.AppendLine("\t</LicenseInformation>");
            
            xml.AppendLine("</CurrentApp>");

            return xml.ToString();
        }

        /// <summary>
        /// Requires listingInformation, its app, the app's marketData and the products list to be
        /// non-null; a null one throws NullReferenceException when dereferenced or enumerated.
        /// </summary>
        private static void CreateListingInformationXML(TestingXML testingXML, StringBuilder xml)
        {
            ListingInformationApp app = testingXML.listingInformation.app;

            xml.AppendLine("\t\t<App>");
            xml.AppendLine("\t\t\t<AppId>" + app.appId + "</AppId>");
            xml.AppendLine("\t\t\t<LinkUri>" + app.linkUri + "</LinkUri>");
            xml.AppendLine("\t\t\t<CurrentMarket>" + app.currentMarket + "</CurrentMarket>");
            // Writes the AgeRating enum's integer value, not its name.
            xml.AppendLine("\t\t\t<AgeRating>" + (int)app.ageRating + "</AgeRating>");

            MarketData marketData = app.marketData;
            // The language attribute is fixed to en-us whatever currentMarket holds.
            xml.AppendLine("\t\t\t<MarketData xml:lang=\"en-us\">");
            xml.AppendLine("\t\t\t\t<Name>" + marketData.name + "</Name>");
            xml.AppendLine("\t\t\t\t<Description>" + marketData.description + "</Description>");
            // price is a float, so it is written with two decimals, for example 4.5 becomes 4.50.
            // String.Format without a provider uses the current culture, which may write a comma
            // as the separator.
            xml.AppendLine("\t\t\t\t<Price>" + String.Format("{0:0.00}", marketData.price) + "</Price>");
            xml.AppendLine("\t\t\t\t<CurrencySymbol>" + marketData.currencySymbol + "</CurrencySymbol>");
            xml.AppendLine("\t\t\t</MarketData>");

            xml.AppendLine("\t\t</App>");

            List<ListingInformationProduct> products = testingXML.listingInformation.products;
            foreach (ListingInformationProduct product in products)
            {
                xml.AppendLine("\t\t<Product ProductId=\"" + product.productId + "\" LicenseDuration=\"" + product.licenseDuration + "\">");
                ProductMarketData pmarketData = product.marketData;
                xml.AppendLine("\t\t\t<MarketData xml:lang=\"en-us\">");
                xml.AppendLine("\t\t\t\t<Name>" + pmarketData.name + "</Name>");
                // Here price is a string, and a format specifier has no effect on strings, so the
                // default "10" is written as 10 rather than 10.00.
                xml.AppendLine("\t\t\t\t<Price>" + String.Format("{0:0.00}", pmarketData.price) + "</Price>");
                xml.AppendLine("\t\t\t\t<CurrencySymbol>" + pmarketData.currencySymbol + "</CurrencySymbol>");
                xml.AppendLine("\t\t\t</MarketData>");
                xml.AppendLine("\t\t</Product>");
            }
        }

        /// <summary>
        /// Needs licenseInformation, its app and its products list to be non-null.
        /// </summary>
        private static void CreateLicenseinformationXML(TestingXML testingXML, StringBuilder xml)
        {
            LicenseInformationApp app = testingXML.licenseInformation.app;

            xml.AppendLine("\t\t<App>");
            // Booleans are written through ToString, giving True or False.
            xml.AppendLine("\t\t\t<IsActive>" + app.isActive + "</IsActive>");
            xml.AppendLine("\t\t\t<IsTrial>" + app.isTrial + "</IsTrial>");
            // expirationDate is a string and is written exactly as stored.
            xml.AppendLine("\t\t\t<ExpirationDate>" + app.expirationDate + "</ExpirationDate>");
            xml.AppendLine("\t\t</App>");

            List<LicenseInformationProduct> products = testingXML.licenseInformation.products;
            foreach (LicenseInformationProduct product in products)
            {
                xml.AppendLine("\t\t<Product ProductId=\"" + product.productId + "\">");
                xml.AppendLine("\t\t\t<IsActive>" + product.isActive + "</IsActive>");
                xml.AppendLine("\t\t\t<ExpirationDate>" + product.expirationDate + "</ExpirationDate>");
                xml.AppendLine("\t\t</Product>");
            }
        }
    }

    /// <summary>
    /// Root data object for CreateTestingXML: one listing section and one license section.
    /// </summary>
    [Serializable]
    public class TestingXML
    {
        public ListingInformation listingInformation;
        public LicenseInformation licenseInformation;
    }

    [Serializable]
    public class ListingInformation
    {
        public ListingInformationApp app;
        public List<ListingInformationProduct> products;
        public Simulation simulation;
    }

    [Serializable]
    public class Simulation
    {
        public SimulationMode simulationMode;
        public DefaultResponse defaultResponse;
    }

    [Serializable]
    public class DefaultResponse
    {
        public MethodName methodName;
        public HResult hResult;
    }

    [Serializable]
    public class ListingInformationProduct
    {
        public String productId;
        public Int32 licenseDuration;
        public ProductMarketData marketData;

    }

    /// <summary>
    /// Unlike MarketData, the price here is text, defaulting to "10" with currency symbol "kr".
    /// </summary>
    public class ProductMarketData
    {
        public String name;
        public String price = "10";
        public String currencySymbol = "kr";
    }

    /// <summary>
    /// Field defaults give a new app a market of en-us, an age rating and its own MarketData
    /// object, so its marketData is not null unless replaced.
    /// </summary>
    [Serializable]
    public class ListingInformationApp
    {
        public String appId = "00000000-0000-0000-0000-000000000000";
        public String linkUri = "http://www.studio.example";
        public String currentMarket = "en-us";
        public AgeRating ageRating = AgeRating.suitableForAges12;
        public MarketData marketData = new MarketData();
    }

    [Serializable]
    public class MarketData
    {
        public String name;
        public String description;
        public float price;
        public String currencySymbol = "kr";
    }

    [Serializable]
    public class LicenseInformation
    {
        public LicenseInformationApp app;
        public List<LicenseInformationProduct> products;
    }

    public class LicenseInformationApp
    {
        public Boolean isActive;
        public Boolean isTrial;
        public String expirationDate;
    }

    public class LicenseInformationProduct
    {
        public String productId;
        public Boolean isActive;
        public String expirationDate;
    }
}
