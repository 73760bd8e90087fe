namespace SeldaZa.ComponentModel
{
}
