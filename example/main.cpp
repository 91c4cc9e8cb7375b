#include <cstdio>

const char *Greeting();

int main()
{
    std::puts(Greeting());
    return 0;
}
