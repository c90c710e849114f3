namespace AlneRel.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.25")]
        public double LevenInitA
        {
            get { return ((double)(this["LevenInitA"])); }
            set { this["LevenInitA"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.338")]
        public double LevenInitB
        {
            get { return ((double)(this["LevenInitB"])); }
            set { this["LevenInitB"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.04")]
        public double LevenInitC
        {
            get { return ((double)(this["LevenInitC"])); }
            set { this["LevenInitC"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0006")]
        public double LevenInitD
        {
            get { return ((double)(this["LevenInitD"])); }
            set { this["LevenInitD"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double LevenLowBndA
        {
            get { return ((double)(this["LevenLowBndA"])); }
            set { this["LevenLowBndA"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double LevenLowBndB
        {
            get { return ((double)(this["LevenLowBndB"])); }
            set { this["LevenLowBndB"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double LevenLowBndC
        {
            get { return ((double)(this["LevenLowBndC"])); }
            set { this["LevenLowBndC"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double LevenLowBndD
        {
            get { return ((double)(this["LevenLowBndD"])); }
            set { this["LevenLowBndD"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double LevenUpBndA
        {
            get { return ((double)(this["LevenUpBndA"])); }
            set { this["LevenUpBndA"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double LevenUpBndB
        {
            get { return ((double)(this["LevenUpBndB"])); }
            set { this["LevenUpBndB"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double LevenUpBndC
        {
            get { return ((double)(this["LevenUpBndC"])); }
            set { this["LevenUpBndC"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.01")]
        public double LevenUpBndD
        {
            get { return ((double)(this["LevenUpBndD"])); }
            set { this["LevenUpBndD"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1E-15")]
        public double LevenGradTol
        {
            get { return ((double)(this["LevenGradTol"])); }
            set { this["LevenGradTol"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1E-15")]
        public double LevenFunTol
        {
            get { return ((double)(this["LevenFunTol"])); }
            set { this["LevenFunTol"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1E-15")]
        public double LevenStepTol
        {
            get { return ((double)(this["LevenStepTol"])); }
            set { this["LevenStepTol"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.001")]
        public double LevenInitMu
        {
            get { return ((double)(this["LevenInitMu"])); }
            set { this["LevenInitMu"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int LevenIter
        {
            get { return ((int)(this["LevenIter"])); }
            set { this["LevenIter"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.25")]
        public double NeldInitA
        {
            get { return ((double)(this["NeldInitA"])); }
            set { this["NeldInitA"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.338")]
        public double NeldInitB
        {
            get { return ((double)(this["NeldInitB"])); }
            set { this["NeldInitB"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.04")]
        public double NeldInitC
        {
            get { return ((double)(this["NeldInitC"])); }
            set { this["NeldInitC"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0006")]
        public double NeldInitD
        {
            get { return ((double)(this["NeldInitD"])); }
            set { this["NeldInitD"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1E-08")]
        public double NelderConvTol
        {
            get { return ((double)(this["NelderConvTol"])); }
            set { this["NelderConvTol"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int NelderIter
        {
            get { return ((int)(this["NelderIter"])); }
            set { this["NelderIter"] = value; }
        }
    }
}
