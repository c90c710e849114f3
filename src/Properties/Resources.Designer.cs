namespace AlneRel.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("AlneRel.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>The logo that timer1 moves over the graph (a blank placeholder).</summary>
        internal static global::System.Drawing.Bitmap xp2
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("xp2"))); }
        }
    }
}
