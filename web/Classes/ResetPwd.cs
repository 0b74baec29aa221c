public class ResetPwd
{
}
