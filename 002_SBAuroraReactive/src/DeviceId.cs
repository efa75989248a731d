namespace SBAuroraReactive
{
}
