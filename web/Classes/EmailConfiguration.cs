public class EmailConfiguration
{
}
