public class Rpt_Common
{
}
