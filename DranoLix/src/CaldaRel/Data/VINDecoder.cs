/*
 * Checks a vehicle identification string and splits it into three sections, then names the
 * manufacturer from the first one. VINObject accepts input containing 13 letters or digits other
 * than I, O and Q followed by 4 digits, and fills WMI, VDS and VIS from the start of the string.
 * Invalid input throws and leaves earlier values in place. VINDecoder holds one VINObject, lets
 * Setting swap the code, and looks the WMI up in the static WmiManufacturerMap, first by three
 * characters, then by two.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CaldaRel.Data {
    /**
     * VINObject data model
     */
    public class VINObject {
        /// <summary>
        /// Never null on a constructed object, since the constructor throws instead of leaving it
        /// unset.
        /// </summary>
        private string vin;
        public string Value { get { return vin; } }
        /// <summary>
        /// Sections by position: WMI is characters 0 to 2, VDS 3 to 8, VIS 9 to 16. As public
        /// fields they can be overwritten independently of Value.
        /// </summary>
        public string WMI, VDS, VIS;
        /// <summary>
        /// Not anchored, so IsMatch succeeds when the 17-character run appears anywhere in a longer
        /// string; for example, a valid code with one extra character in front passes. Any match
        /// needs at least 17 characters, so the Substring calls below always have enough input.
        /// </summary>
        private readonly Regex regEx = new Regex("[A-HJ-NPR-Z0-9]{13}[0-9]{4}");

        /// <summary>
        /// Splits from position 0 of VinCode even when the match starts later. A null VinCode
        /// throws from IsMatch.
        /// </summary>
        public VINObject(string VinCode) {
            if (regEx.IsMatch(VinCode)) {
               vin = VinCode;
                this.WMI = this.vin.Substring(0,3);
                this.VDS = this.vin.Substring(3, 6);
                // VIS ends at character 16, the last one a minimal match has; extra characters in
                // a longer string are not kept in any section.
                this.VIS = this.vin.Substring(9, 8);
            } else {
                throw new Exception("Error VIN");
            }
        }
        public void Setting(string VinCode) {
            // Same checks as the constructor. On a non-matching code the exception is thrown
            // before any field changes, so the previous code and sections stay.
            if (regEx.IsMatch(VinCode)) {
                vin = VinCode;
                this.WMI = this.vin.Substring(0, 3);
                this.VDS = this.vin.Substring(3, 6);
                this.VIS = this.vin.Substring(9, 8);
            }
            else {
                throw new Exception("Error VIN");
            }
        }
    }

    /**
     * decoder that decodes VIN string
     */
    public class VINDecoder {
        public VINObject VIN;
        /// <summary>
        /// Returned by Manufacturer when there is no VINObject or no map entry for its WMI.
        /// </summary>
        static readonly string Undefined = "Undefined";
        public VINDecoder(string vinStr) {
            // Any failure while building the VINObject, a null string included, is rethrown as a
            // plain Exception without the original as inner exception.
            try {
                VIN = new VINObject(vinStr);
            }
            catch (System.Exception) {
                throw new Exception("Erro VIN String");
            }
        }

        public void Setting(string vinStr) {
            // Creates a VINObject only when none exists; VIN is a public field and can be set to
            // null. Otherwise the object is updated in place, so other holders of it see the new
            // code. Invalid input throws here unwrapped, unlike in the constructor.
            if (VIN == null) {
                VIN = new VINObject(vinStr);
                return;
            }
            VIN.Setting(vinStr);
        }
        //
        //all available continent character code in VIN decode table.
        //
        private readonly string[] WmiCodeTable = 
        {"1B","1C","1F","1G","1G3","1G9","1GC","1GM","1HG","1J","1L","1M","1N",
            "1VW","1YV","2F","2G","2G1","2G2","2HG","2HH","2HJ","2HK","2HM","2M",
            "2T","3F","3G","3HG","3HM","3N","3VW","4F","4J","4M","4S3","4S4","4S6",
            "4T","4US","55","5FN","5J6","5L","5T","5X","5YJ","6F","6G","6G1","6G2",
            "6H","6MM","6T1","8AP","8AT","93H","93W","93Z","9BD","9BH","9BW",
            "AAV","AFA","CL9","JA","JF","JHL","JHM","JMB","JMZ","JN","JS","JT","JY",
            "KL","KMH","KN","KPT","NMT","SAJ","SAL","SAR","SAT","SB1","SCC",
            "SCE","SHH","SHS","SJN","TCC","TMA","TMB","TRU","TSM","U5Y","UU",
            "VA0","VF1","VF2","VF3","VF4","VF5","VF6","VF7","VF8","VF9","VFE",
            "VNK","VSS","VV9","W0L","W0SV","WAP","WAU","WBA","WBS","WDB","WDC",
            "WDD","WMX","WEB","WF0","WJM","WJR","WKK","WMA","WME","WMW","WP0","WP1",
            "WUA","WV1","WV2","WVG","WVW","YK1","YS3","YTN","YV1","ZA9","ZAM","ZAR",
            "ZCF","ZFA","ZFF","ZGA","ZHW","ZLA" };

        //all available manufacturers in VIN decode table.
        private readonly string[] ManufacturerTable =
        {
            "Dodge","Chrysler","Ford","General Motors","Oldsmobile","Google","Chevrolet",
            "Pontiac","Honda","Jeep","Lincoln","Mercury","Nissan","Volkswagen","Mazda",
            "Ford","General Motors","Chevrolet","Pontiac","Honda","Acura","Honda","Honda",
            "Hyundai","Mercury","Toyota","Ford","General Motors","Honda","Honda","Nissan",
            "Volkswagen","Mazda","Mercedes-Benz","Mercury","Subaru","Subaru","Honda",
            "Toyota","BMW","Mercedes-Benz","Honda","Honda","Lincoln","Toyota","Hyundai/Kia",
            "Tesla","Ford","General Motors","Chevrolet","Pontiac","Holden","Mitsubishi",
            "Toyota","Fiat","Iveco","Honda","Fiat Professional","Iveco","Fiat Automóveis",
            "Hyundai","Volkswagen","Volkswagen","Ford","Wallyscar","Isuzu","Fuji Heavy Industries",
            "Honda","Honda","Mitsubishi","Mazda","Nissan","Suzuki","Toyota","Yamaha","Daewoo/GM Korea",
            "Hyundai","Kia","SsangYong","Toyota","Jaguar","Land Rover","Rover","Triumph",
            "Toyota","Lotus Cars","DeLorean","Honda","Honda","Nissan","Micro Compact Car AG (SMART 1998-1999)",
            "Hyundai","Škoda","Audi","Suzuki","Kia","Dacia","ÖAF","Renault","Renault","Peugeot",
            "Talbot","Iveco Unic SA","Renault Trucks/Volvo","Citroën","Matra/Talbot/Simca","Bugatti","IvecoBus",
            "Toyota","SEAT","Tauro Sport Auto","Opel/Vauxhall","Opel Special Vehicles","Alpina","Audi","BMW","BMW M",
            "Mercedes-Benz","DaimlerChrysler AG/Daimler AG","DaimlerChrysler AG/Daimler AG","DaimlerChrysler AG/Daimler AG",
            "EvoBus","Ford of Europe","Iveco","Irmscher","Kässbohrer","MAN","Smart","Mini","Porsche car","Porsche SUV",
            "Quattro","Volkswagen Commercial Vehicles","Volkswagen Commercial Vehicles","Volkswagen","Volkswagen",
            "Saab","Saab","Saab NEVS","Volvo Cars","Bugatti","Maserati","Alfa Romeo","Iveco","Fiat Automobiles","Ferrari",
            "IvecoBus","Lamborghini","Lancia"
        };

        //dictionary mapping the wmi string to manufacturer string
        static Dictionary<string,string> WmiManufacturerMap = new Dictionary<string, string>();

        public string Manufacturer {
            get {
                if (VIN == null) return Undefined;
                // Tries the full 3-character WMI first, then its first two characters, so with WMI
                // "ABC" an entry for "AB" answers only when "ABC" has none. The map is static, so
                // every decoder reads the same entries.
                if (WmiManufacturerMap.ContainsKey(VIN.WMI)) {
                    return WmiManufacturerMap[VIN.WMI];
                }else if (WmiManufacturerMap.ContainsKey(VIN.WMI.Substring(0, 2))) {
                    return WmiManufacturerMap[VIN.WMI.Substring(0, 2)];
                }
                return Undefined;
            }
        }

        //
        // country code index table to decode the country code of VIN
        //
        private static readonly string[] CountryCode=
        {
            "AA-AH","South Africa","AJ-AN","Ivory Coast","AP-A0","not assigned","BA-BE",
            "Angola","BF-BK","Kenya","BL-BR","Tanzania","BS-B0","not assigned","CA-CE",
            "Benin","CF-CK","Malagasy","CL-CR","Tunisia","CS-C0","not assigned","DA-DE",
            "Egypt","DF-DK","Morocco","DL-DR","Zambia","DS-D0","not assigned","EA-EE",
            "Ethiopia","EF-EK","Mozambique","EL-E0","not assigned","FA-FE","Ghana",
            "FF-FK","Nigeria","FF-FK","Madagascar","FL-F0","not assigned","GA-G0",
            "not assigned","HA-H0","not assigned","JA-J0","Japan","KA-KE","Sri Lanka",
            "KF-KK","Israel","KL-KR","Korea (South)","KS-K0","not assigned","LA-L0","China",
            "MA-ME","India","MF-MK","Indonesia","ML-MR","Thailand","MS-M0","not assigned",
            "NF-NK","Pakistan","NL-NR","Turkey","NS-N0","not assigned","PA-PE","Philipines",
            "PF-PK","Singapore","PL-PR","Malaysia","PS-P0","not assigned","RA-RE",
            "United Arab Emirates","RF-RK","Taiwan","RL-RR","Vietnam","RS-R0","not assigned",
            "SA-SM","Great Britain","SN-ST","Germany","SU-SZ","Poland","S1-S0","not assigned",
            "TA-TH","Switzerland","TJ-TP","Czechoslovakia","TR-TV","Hungary","TW-T1","Portugal",
            "T2-T0","not assigned","UA-UG","not assigned","UH-UM","Denmark","UN-UT","Ireland",
            "UU-UZ","Romania","U1-U4","not assigned","U5-U7","Slovakia","U8-U0","not assigned",
            "VA-VE","Austria","VF-VR","France","VS-VW","Spain","VX-V2","Yugoslavia","V3-V5",
            "Croatia","V6-V0","Estonia","WA-W0","Germany","XA-XE","Bulgaria","XF-XK","Greece",
            "XL-XR","Netherlands","XS-XW","U.S.S.R.","XX-X2","Luxembourg","X3-X0","Russia","YA-YE",
            "Belgium","YF-YK","Finland","YL-YR","Malta","YS-YW","Sweden","YX-Y2","Norway","Y3-Y5",
            "Belarus","Y6-Y0","Ukraine","ZA-ZR","Italy","ZS-ZW","not assigned","ZX-Z2","Slovenia",
            "Z3-Z5","Lithuania","Z6-Z0","not assigned","1A-10","United States","2A-20","Canada",
            "3A-3W","Mexico","3X-37","Costa Rica","38-30","not assigned","4A-40","United States",
            "5A-50","United States","6A-6W","Australia","6X-60","not assigned","7A-7E","New Zealand",
            "7F-70","not assigned","8A-8E","Argentina","8F-8K","Chile","8L-8R","Ecuador","8S-8W",
            "Peru","8X-82","Venezuela","83-80","not assigned","9A-9E","Brazil","9F-9K","Colombia",
            "9L-9R","Paraguay","9S-9W","Uruguay","9X-92","Trinidad & Tobago","93-99","Brazil","90-90",
            "not assigned"
        };
    }
}
