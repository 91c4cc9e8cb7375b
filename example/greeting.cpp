const char *Greeting()
{
    return "Hello from a project group built with TCTasks";
}
