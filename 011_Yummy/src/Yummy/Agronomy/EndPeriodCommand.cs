namespace Yummy.Agronomy
{
}
