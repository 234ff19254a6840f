namespace ConsoleApplication1.context
{
}
