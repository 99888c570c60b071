/* Stand-in for the native emulator library's local netplay server: CreateServerJenesis opens a
 * listening TCP socket on host:port and returns 0, or the errno when that fails;
 * DestroyedClientServerJenesis closes it. */
#include <arpa/inet.h>
#include <errno.h>
#include <sys/socket.h>
#include <unistd.h>

static int server = -1;

unsigned int CreateServerJenesis(const char *host, unsigned int port)
{
    struct sockaddr_in address = { .sin_family = AF_INET, .sin_port = htons(port) };
    if (inet_pton(AF_INET, host, &address.sin_addr) != 1)
        return EINVAL;
    int s = socket(AF_INET, SOCK_STREAM, 0);
    if (s < 0)
        return errno;
    if (bind(s, (struct sockaddr *)&address, sizeof address) != 0 || listen(s, 1) != 0)
    {
        int error = errno;
        close(s);
        return error;
    }
    if (server >= 0)
        close(server);
    server = s;
    return 0;
}

void DestroyedClientServerJenesis(void)
{
    if (server >= 0)
        close(server);
    server = -1;
}
