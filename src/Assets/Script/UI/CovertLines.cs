// 水管游戏自己的命名空间 CovertLines: MainUi 引用了它, 但不用其中任何类型 (其余水管代码都在 Plumber 中), 这里只声明命名空间
namespace CovertLines
{
}
