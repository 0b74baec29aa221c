public class GetReports
{
}
