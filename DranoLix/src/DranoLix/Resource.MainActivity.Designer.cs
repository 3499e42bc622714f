namespace DranoLix
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int tvRpm = 0x7f0c8000;
            public const int tvShift = 0x7f0c8001;
            public const int tvOdometer = 0x7f0c8002;
            public const int tvFC = 0x7f0c8003;
            public const int tvTrip = 0x7f0c8004;
            public const int tvTripWarning = 0x7f0c8005;
            public const int etOdo = 0x7f0c8006;
            public const int etTripRemind = 0x7f0c8007;
            public const int btnSetOdo = 0x7f0c8008;
            public const int btnSetTrip = 0x7f0c8009;
            public const int lvIconList = 0x7f0c800a;
            public const int sbSunBrightness = 0x7f0c800b;
            public const int sbNightBrightness = 0x7f0c800c;
            public const int tbValveNormalClose = 0x7f0c800d;
            public const int etAutoMode1Rpm = 0x7f0c800e;
            public const int etAutoMode1Tps = 0x7f0c800f;
            public const int etAutoMode1DelayTime = 0x7f0c8010;
            public const int etAutoMode2Rpm = 0x7f0c8011;
            public const int etAutoMode2Tps = 0x7f0c8012;
            public const int etAutoMode2DelayTime = 0x7f0c8013;
            public const int etAutoMode3Rpm = 0x7f0c8014;
            public const int etAutoMode3Tps = 0x7f0c8015;
            public const int etAutoMode3DelayTime = 0x7f0c8016;
            public const int btnSaveAutoMode = 0x7f0c8017;
        }

        public partial class Layout
        {
            public const int fragment_shift = 0x7f0d8001;
            public const int fragment_maintenance = 0x7f0d8002;
            public const int fragment_lv_icon = 0x7f0d8003;
            public const int fragment_setting = 0x7f0d8004;
            public const int fragment_google_map = 0x7f0d8005;
            public const int fragment_take_photo = 0x7f0d8006;
        }
    }
}
