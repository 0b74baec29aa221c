public class Cls_CheckUser
{
}
