namespace Properties {
    internal class Resources : Aurora.Properties.Resources {
    }
}
